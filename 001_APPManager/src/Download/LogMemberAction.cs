using I4Framework;
using static I4Framework.Define;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;

namespace APPManager.Download
{
    class LogMemberAction
    {
        /// <summary>
        /// Fire and forget. The post runs on its own thread and LogFinishWebRequest only closes the
        /// response, so the caller never learns whether logging succeeded. The JSON body uses the
        /// keys USER, ID, VER, REG and STA.
        /// </summary>
        public void LogAction(string user, string appId, string appVersion, string reg, string action)
        {
            Thread t = new Thread(() =>
            {
                WebRequestHelper req = new WebRequestHelper(MainContent.ServerURL, "servlet", "00servlet");
                req.appid = appId;
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["USER"] = user;
                dict["ID"] = appId;
                dict["VER"] = appVersion;
                dict["REG"] = reg;
                dict["STA"] = action;
                string postData = JsonConvert.SerializeObject(dict);
                req.Servlet(postData, "LogMemberAction", LogFinishWebRequest, true);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        private void LogFinishWebRequest(IAsyncResult result)
        {
            try
            {
                ((WebRequestState)result.AsyncState).request.EndGetResponse(result).Close();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
