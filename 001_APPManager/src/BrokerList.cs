// The brokers and their login sessions for the login windows' group and connection boxes, read once
// from BrokerListUrl: a JSON array of {"id","name","sessions":[{"key","name"}]}. Written for the build
// from its callers (TCoreLoginWindow3/4).
using System;
using System.Collections.Generic;
using System.Net;
using I4Framework;
using Newtonsoft.Json.Linq;

namespace APPManager
{
    /// <summary>
    /// Constructing a BrokerList fills the three static dictionaries, all keyed by broker id;
    /// callers read those dictionaries, not the instance.
    /// </summary>
    public class BrokerList
    {
        public static Dictionary<string, string> dict_BrokerList = new Dictionary<string, string>();
        /// <summary>
        /// The session key and session name lists are parallel: the same index describes the same
        /// session.
        /// </summary>
        public static Dictionary<string, List<string>> dict_BrokerSessionKey = new Dictionary<string, List<string>>();
        public static Dictionary<string, List<string>> dict_BrokerSessionName = new Dictionary<string, List<string>>();
        /// <summary>
        /// Because this flag is static, only the first construction in the process loads the data;
        /// later ones return at once.
        /// </summary>
        static bool loaded = false;

        public BrokerList()
        {
            if (loaded)
                return;
            // The flag is set before the download, so an empty URL or a failed load is not
            // retried.
            loaded = true;
            string url = Func.GetAppGlobalPermanentData("BrokerListUrl", "", false);
            if (url == "")
                return;
            try
            {
                string json;
                using (WebClient client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                    json = client.DownloadString(url.Replace("[LOCALE]", MainContent.url_locale));
                foreach (JObject broker in JArray.Parse(json))
                {
                    // Entries without an id are skipped; a missing name falls back to the id.
                    string id = (string)broker["id"] ?? "";
                    if (id == "")
                        continue;
                    dict_BrokerList[id] = (string)broker["name"] ?? id;
                    List<string> keys = new List<string>();
                    List<string> names = new List<string>();
                    // A missing or non-array sessions value gives the broker empty lists.
                    foreach (JObject session in (broker["sessions"] as JArray) ?? new JArray())
                    {
                        // A missing key or name becomes "", so both lists keep the same length and
                        // order.
                        keys.Add((string)session["key"] ?? "");
                        names.Add((string)session["name"] ?? "");
                    }
                    // A repeated broker id overwrites the earlier entry's name and lists.
                    dict_BrokerSessionKey[id] = keys;
                    dict_BrokerSessionName[id] = names;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a network error, bad JSON or a non-object array element, is
                // only logged, and brokers added before it stay in the dictionaries.
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
