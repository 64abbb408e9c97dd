/*
 * Checks for newer versions of the update manager, core, app manager, permanent-data and files
 * packages, loads app categories and the app list, and drives the automatic app-update queue.
 * CheckUpdate reads the last downloaded update.xml, asks AppManagerInfoSync for server versions,
 * and hands each differing version to a shared downloader. LoadAppsIdFromServer first shows any
 * cached list, then on a worker thread either fetches a JSON list by URL or posts locally scanned
 * app folders to a servlet answered in FinishWebRequest. Both of these paths then arm the timer
 * that runs AutoUpdateApp, which fills update_queue, drops running apps, and lets CheckUpdateQueue
 * start one update at a time. List controls are touched only on the UI thread through the
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using System.Threading;
using System.Timers;
using Timer = System.Threading.Timer;
using Newtonsoft.Json;
using I4Framework;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using APPManager.Download;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Linq;
using System.Diagnostics;


namespace APPManager
{
    /// <summary>
    /// MainContent.xaml 的互動邏輯
    /// </summary>
    public partial class MainContent : UserControl
    {
        #region UI methods
        /// <summary>
        /// The state argument is not read. All work runs on a new thread, so the caller returns at
        /// once. If update.xml is missing, RestoreUpdateXml is called and nothing is checked.
        /// </summary>
        private void CheckUpdate(object state)
        {
            // Declared outside the lambda so the catch block can close a reader left open when
            // ReadXml throws. It is set to null after a normal close so the catch does not close
            // it a second time.
            XmlTextReader xmlReader = null;
            Thread newThread = new Thread(() =>
            {
                try
                {
                    // AppRootPath is joined without a separator, so it must already end with one.
                    string updateFilePath = Prop.AppRootPath + "update.xml"; //存放最後一次下載的Update.xml
                    if (File.Exists(updateFilePath) == false)
                    {
                        RestoreUpdateXml();
                        return;
                    }

                    // The backup is taken before parsing. If any later step throws, the catch
                    // calls RestoreUpdateXml so a damaged file is not kept.
                    BackUpdateXml(updateFilePath);

                    I4Framework.Serializable.Property<string, string> updateProperty = new I4Framework.Serializable.Property<string, string>();
                    xmlReader = new XmlTextReader(updateFilePath);
                    updateProperty.ReadXml(xmlReader);
                    xmlReader.Close();
                    xmlReader = null;


                    string updateManagerUpdateKey = updateProperty["UpdateManagerKey"];
                    string updateManagerCurrVer = updateProperty["UpdateManagerCurrVer"];
                    string updateManagerNewVer = updateProperty["UpdateManagerNewVer"];
                    string TCoreKey = updateProperty["TCoreKey"];
                    string TCoreCurrVer = updateProperty["TCoreCurrVer"];
                    string TCoreNewVer = updateProperty["TCoreNewVer"];
                    string AppManagerKey = updateProperty["AppManagerKey"];
                    string AppManagerCurrVer = updateProperty["AppManagerCurrVer"];
                    string AppManagerNewVer = updateProperty["AppManagerNewVer"];
                    // The permanent-data and files keys come from the app manager key plus a
                    // suffix. For example, key "X" gives "X.PermanentData" and "X.Files".
                    string PermanentDataKey = updateProperty["AppManagerKey"] + ".PermanentData";
                    string PermanentDataCurrVer = updateProperty["PermanentDataCurrVer"];
                    string PermanentDataNewVer = updateProperty["PermanentDataNewVer"];
                    string FilesKey = updateProperty["AppManagerKey"] + ".Files";
                    string FilesCurrVer = "";
                    string FilesNewVer = "";
                    // A file without FilesCurrVer gets empty FilesCurrVer and FilesNewVer entries
                    // written back, so later runs find them. With an empty current version, any
                    // non-empty server version for files counts as different and is downloaded.
                    if (updateProperty.ContainsKey("FilesCurrVer") == true)
                    {
                        FilesCurrVer = updateProperty["FilesCurrVer"];
                        FilesNewVer = updateProperty["FilesNewVer"];
                    }
                    else
                    {
                        FilesCurrVer = "";
                        updateProperty["FilesCurrVer"] = "";
                        updateProperty["FilesNewVer"] = "";
                        XmlTextWriter writer = new XmlTextWriter(updateFilePath, Encoding.UTF8);
                        writer.Formatting = System.Xml.Formatting.Indented;
                        updateProperty.WriteXml(writer);
                        writer.Close();
                    }

                    string updateKeyList = "";
                    // All five keys are joined by commas and sent in one call. The result maps
                    // each key to the version the server reports.
                    updateKeyList = updateManagerUpdateKey + "," + TCoreKey + "," + AppManagerKey + "," + PermanentDataKey + "," + FilesKey;

                    AppManagerInfoSync API = new AppManagerInfoSync();
                    Dictionary<string, string> update_version_map = API.CheckAndDownload(updateKeyList);
                    // Only these four keys are required. A missing files key just leaves FilesVer
                    // empty and skips that download further down.
                    if ((update_version_map.ContainsKey(updateManagerUpdateKey) == false) ||
                        (update_version_map.ContainsKey(TCoreKey) == false) ||
                        (update_version_map.ContainsKey(AppManagerKey) == false) ||
                        (update_version_map.ContainsKey(PermanentDataKey) == false))
                    {
                        Func.SystemLogger(Define.LogStatus.FAIL, this, new string[] { "[CheckAvailableTC] update key not found" });
                        return;
                    }

                    string updateManagerVer = update_version_map[updateManagerUpdateKey];
                    string TCoreVer = update_version_map[TCoreKey];
                    string AppManagerVer = update_version_map[AppManagerKey];
                    string PermanentDataVer = update_version_map[PermanentDataKey];

                    string FilesVer = "";
                    if (update_version_map.ContainsKey(FilesKey) == true)
                        FilesVer = update_version_map[FilesKey];

                    // Each downloader is created on first use and reused by later runs through its
                    // static self field.
                    if (CheckUpdateManagerUpdate.self == null)
                        CheckUpdateManagerUpdate.self = new CheckUpdateManagerUpdate();
                    if(CheckPermanentDataUpdate.self == null)
                        CheckPermanentDataUpdate.self = new CheckPermanentDataUpdate();
                    if (CheckFilesUpdate.self == null)
                        CheckFilesUpdate.self = new CheckFilesUpdate();
                    if(CheckTCoreUpdate.self == null)
                        CheckTCoreUpdate.self = new CheckTCoreUpdate();
                    if (CheckAppManagerUpdate.self == null)
                        CheckAppManagerUpdate.self = new CheckAppManagerUpdate();

                    // CompareVersion tests only for difference, not order. A non-empty server
                    // version that differs from the recorded current version starts a download,
                    // even if it is lower.
                    if (updateManagerVer != "" && MainContent.CompareVersion(updateManagerVer, updateManagerCurrVer) == true)
                        CheckUpdateManagerUpdate.self.DownloadBinary(updateManagerUpdateKey, updateManagerVer);
                    if (TCoreVer != "" && MainContent.CompareVersion(TCoreVer, TCoreCurrVer) == true)
                        CheckTCoreUpdate.self.DownloadBinary(TCoreKey, TCoreVer);
                    if (AppManagerVer != "" && MainContent.CompareVersion(AppManagerVer, AppManagerCurrVer) == true)
                        CheckAppManagerUpdate.self.DownloadBinary(AppManagerKey, AppManagerVer);
                    if (PermanentDataVer != "" && MainContent.CompareVersion(PermanentDataVer, PermanentDataCurrVer) == true)
                        CheckPermanentDataUpdate.self.DownloadBinary(PermanentDataKey, PermanentDataVer);
                    if (FilesVer != "" && MainContent.CompareVersion(FilesVer, FilesCurrVer) == true)
                        CheckFilesUpdate.self.DownloadBinary(FilesKey, FilesVer);
                }
                catch(Exception ex)
                {
                    // Errors from any step, including the server call, end up here. The backup is
                    // put back after the reader is closed.
                    Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                    if (xmlReader != null)
                        xmlReader.Close();
                    RestoreUpdateXml();
                }
            });
            // No UI object is used on this thread, so it runs in a multithreaded apartment.
            newThread.SetApartmentState(ApartmentState.MTA);
            newThread.Start();
        }
        
        /// <summary>
        /// Returns true when the two strings differ. Two empty strings give false, and exactly one
        /// empty string gives true. For example, ("1.2", "1.3") and ("1.3", "1.2") both give true,
        /// while ("1.2", "1.2") gives false.
        /// </summary>
        public static bool CompareVersion(string ver1, string ver2)
        {
            if ((ver1 == "")  && (ver2 == ""))
                return false;
            if ((ver1 == "") || (ver2 == ""))
                return true;
            if (ver1 != ver2)
                return true;
            return false;

        }

        /// <summary>
        /// Fetches category names once per instance, guarded by isCategoryLoaded. It does nothing
        /// when AppCategoryURL is empty. The fetch runs on a worker thread, and only the label
        /// update goes back to the UI thread.
        /// </summary>
        private void LoadCatetory()
        {
            Thread newThread = new Thread(() =>
            {
                try
                {
                    if (!isCategoryLoaded)
                    {
                        string appCategoryURL = Func.GetAppGlobalPermanentData("AppCategoryURL", "",false);
                        if (appCategoryURL != "")
                        {
                            // The culture is compared in lower case. "zh-CHT" becomes zh_tw,
                            // "zh-CHS" becomes zh_cn, and every other culture becomes en_us. The
                            // result fills the [LANG] placeholder in the URL.
                            string varLang = "en_us";
                            if (Prop.AppCulture.ToLower() == "zh-cht")
                            {
                                varLang = "zh_tw";
                            }
                            else if (Prop.AppCulture.ToLower() == "zh-chs")
                            {
                                varLang = "zh_cn";
                            }

                            appCategoryURL = appCategoryURL.Replace("[LANG]", varLang);

                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(appCategoryURL);
                            request.Method = "GET";
                            // Keep-alive and the 100-continue handshake are off, so each call uses
                            // its own connection and sends at once.
                            request.KeepAlive = false;
                            request.ServicePoint.Expect100Continue = false;
                            request.ContentType = "text/plain";

                            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                            using (Stream responseStream = response.GetResponseStream())
                            {

                                if (responseStream == null)
                                {
                                    responseStream.Close();
                                    return;
                                }
                                Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
                                StreamReader reader = new System.IO.StreamReader(responseStream, encoding);
                                string response_str = reader.ReadToEnd();
                                reader.Close();
                                responseStream.Close();

                                if (response_str != null)
                                {
                                    // The flag is set before the body is parsed. If
                                    // deserialization throws, later calls do not retry the
                                    // download.
                                    isCategoryLoaded = true;
                                    // The body must be a flat JSON object mapping each category id
                                    // to a name.
                                    Dictionary<string, string> cate_map = JsonConvert.DeserializeObject<Dictionary<string, string>>(response_str);

                                    foreach (string key in cate_map.Keys)
                                    {
                                        // A local resource named "AppCategory.k" plus the id wins
                                        // over the server text. For id "3", "AppCategory.k3" is
                                        // looked up. An empty resource falls back to the server
                                        // name. Entries are stored under id plus culture, for
                                        // example "3zh-CHT", so names for each language are kept
                                        // apart.
                                        var obj = Func.GetResource("AppCategory.k" + key, "");
                                        var keyValue = obj.ToString();
                                        if (keyValue != "")
                                            hash_cate_des[key + Prop.AppCulture] = keyValue;
                                        else
                                            hash_cate_des[key + Prop.AppCulture] = cate_map[key];
                                    }

                                    // Labels already on screen are updated on the UI thread, and
                                    // only for layout "2", by looking each item's category up in
                                    // hash_cate_des.
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                    {
                                        try
                                        {
                                            if (NewAppManager == "2")
                                            {
                                                foreach (AppListItemBig2 item in AppList3.self.wrapPanel.Children)
                                                {
                                                    if (hash_cate_des.ContainsKey(item.cate + Prop.AppCulture))
                                                    {
                                                        item.text_category.Text = hash_cate_des[item.cate + Prop.AppCulture].ToString();
                                                    }
                                                }                                                                            
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { "[LoadAppsIdFromServer] 1 " + ex.Message + Environment.NewLine + ex.StackTrace });
                                        }
                                    }));
                                }
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { "[LoadAppsIdFromServer] 1 " + ex.Message + Environment.NewLine + ex.StackTrace });
                }
            });
            newThread.SetApartmentState(ApartmentState.MTA);
            newThread.Start();
        }

        /// <summary>
        /// The key argument is sent only as the servlet's KEY field in local-folder mode.
        /// </summary>
        public void LoadAppsIdFromServer(string key = "")
        {
            
            try
            {
                if (NewAppManager == "2")
                {
                    LoadCatetory();
                }

                // On the first call the list cached in permanent data is shown straight away,
                // before the fresh list is fetched. Later calls skip this because json_appIdList
                // is no longer empty.
                if (json_appIdList == "")
                {
                    
                    try
                    {
                        json_appIdList = Func.GetAppPermanentData("AppIdList", "").ToString();
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, new[] { ex.Message + Environment.NewLine + ex.StackTrace });
                        json_appIdList = "";
                    }
                    
                    if (!string.IsNullOrEmpty(json_appIdList))
                    {
                        UpdateAppListFromJsonString(json_appIdList, true);
                    }
                }

                // Regions come from MCPROREGIONS only when the system name has this prefix, is not
                // in Common.all_mc_system_name, and LoginMCPRO is 1. In every other case they come
                // from REGIONS. Both default to "0".
                var TCSystemName = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                if (TCSystemName.StartsWith("MCTrader") && !Common.all_mc_system_name.Contains(TCSystemName))
                {
                    if (Common.LoginMCPRO == 1)
                        AppRegions = Func.GetAppGlobalPermanentData("MCPROREGIONS", "0", false).ToString();
                    else
                        AppRegions = Func.GetAppGlobalPermanentData("REGIONS", "0", false).ToString();
                }
                else
                {
                    AppRegions = Func.GetAppGlobalPermanentData("REGIONS", "0", false).ToString();
                }
                

                Thread newThread = new Thread(() =>
                {
                    try
                    {

                        // Layout "2" reads the list from a URL template. All other layouts scan
                        // local folders and ask the servlet.
                        if (NewAppManager == "2")
                        {
                            #region json 雲端模式   
                            string appListURL = Func.GetAppGlobalPermanentData("AppListURL", "",false);
                            if (appListURL != "")
                            {
                                string varLang = "en_us";
                                if (Prop.AppCulture.ToLower() == "zh-cht")
                                {
                                    varLang = "zh_tw";
                                }
                                else if (Prop.AppCulture.ToLower() == "zh-chs")
                                {
                                    varLang = "zh_cn";
                                }

                                // With several regions, the first value fills [REGION] and each
                                // further one is added as another "r" query parameter. For
                                // example, "1,2,3" becomes "1&r=2&r=3". A single region such as
                                // "5" is used as it is.
                                var multipleRegion = "";
                                var regionLst = AppRegions.Split(',');
                                if(regionLst.Length > 1)
                                {
                                    foreach (var reg in regionLst)
                                    {
                                        if (multipleRegion == "")
                                        {
                                            multipleRegion += reg;
                                        }
                                        else
                                        {
                                            multipleRegion += "&r=" + reg;
                                        }

                                    }
                                }
                                else
                                {
                                    multipleRegion = AppRegions;
                                }
                                appListURL = appListURL.Replace("[REGION]", multipleRegion).Replace("[LANG]", varLang);

                                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(appListURL);
                                request.Method = "GET";
                                request.KeepAlive = false;
                                request.ServicePoint.Expect100Continue = false;
                                request.ContentType = "text/plain";
                                // The 10-second timeout throws into the catch below, which logs
                                // with tag "2". In that case SetAutoUpdateTimer is never reached.
                                request.Timeout = 10000;



                                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                                using (Stream responseStream = response.GetResponseStream())
                                {

                                    if (responseStream == null)
                                    {
                                        responseStream.Close(); 
                                        return;
                                    }
                                    Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
                                    StreamReader reader = new System.IO.StreamReader(responseStream, encoding);
                                    string response_str = reader.ReadToEnd();
                                    reader.Close();
                                    responseStream.Close();

                                    if (response_str != null)
                                    {
                                        // Parsing here throws on a malformed body, so the catch is
                                        // reached before the list is replaced.
                                        JsonConvert.DeserializeObject(response_str);


                                        UpdateAppListFromJsonString(response_str, false);                                       

                                        // Favorites are checked again only after the list has been
                                        // rebuilt from the new data.
                                        CheckFavoriteApps();
                                      
                                    }
                                }

                                // The request is aborted after its response has been disposed, so
                                // the connection is released.
                                if(request != null)
                                {
                                    request.Abort(); 
                                    request = null;
                                }
                            }
                            #endregion json 雲端模式

                        }
                        else
                        {
                            #region 本機APPList 模式

                            //本機模式掃描folder
                            string[] subDirectories = Directory.GetDirectories(AppFilesPath);
                            // Each subfolder of AppFilesPath whose name has no '.' after the first
                            // character and that holds an AppInfo.xml with an APPVER entry becomes
                            // {"ID": folder name, "VER": version}. For example, "Quote.bak" is
                            // skipped.
                            var output = new List<Dictionary<string, string>>();
                            foreach (string folder in subDirectories)
                            {   
                                // Each folder has its own try block, so one unreadable AppInfo.xml
                                // is logged and the scan goes on.
                                try
                                {
                                    DirectoryInfo folderInfo = new DirectoryInfo(folder);
                                    var folderName = folderInfo.Name;

                                    if (folderName.IndexOf('.') > 0)
                                        continue;

                                    var xmlFile = folder + "\\AppInfo.xml";

                                    if (!File.Exists(xmlFile))
                                        continue;

                                    
                                    var fd = APPManager.Download.AppInfo.GetAppInfoMap(xmlFile, this, true);


                                    if (fd == null)
                                        continue;

                                    if (!fd.ContainsKey("APPVER"))
                                        continue;

                                    var kpair = new Dictionary<string, string>();
                                    kpair["ID"] = folderName;
                                    kpair["VER"] = fd["APPVER"];                                    
                                    output.Add(kpair);

                                }
                                catch(Exception ex)
                                {
                                    Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { "[LoadAppsIdFromServer] 1 " + ex.Message + Environment.NewLine + ex.StackTrace });
                                }
                            }

                            


                            
                                // The scanned ids and versions are sent with the regions, review
                                // flag and search key. The servlet's reply arrives asynchronously
                                // in FinishWebRequest.
                                WebRequestHelper webReq = new WebRequestHelper(ServerURL, "servlet", "00servlet");
                                Dictionary<string, object> reqMap = new Dictionary<string, object>();
                                reqMap["IDS"] = output;
                                reqMap["IDX"] = 0;
                                reqMap["CNT"] = 150;
                                reqMap["RV"] = isReviewVersion;
                                reqMap["ALL"] = true;
                                reqMap["REG"] = AppRegions;
                                reqMap["KEY"] = key;
                                reqMap["CATETYPE"] = "1";
                                reqMap["CATE"] = "";
                                // The servlet's language code is the culture in lower case with
                                // '-' replaced by '_'. For example, "zh-CHT" becomes "zh_cht",
                                // which is not the zh_tw used in URL mode. LANG is left out for
                                // en_us.
                                var lang = Prop.AppCulture.ToLower().Replace('-', '_');
                                if (lang != "en_us")
                                {
                                    reqMap["LANG"] = lang;
                                }

                                // The service key list is sent only when the system name starts
                                // with this prefix.
                                if (TCSystemName.StartsWith("TOUCAN"))
                                {
                                    reqMap["SIDLIST"] = AppServiceKeyList;
                                }

                                String jsonString = JsonConvert.SerializeObject(reqMap);

                                // A new helper is built on every call, so each one gets its own
                                // failure handler, which only logs.
                                webReq.OnRequestFailedEvent += new WebRequestHelper.RequestFailedDelegate(webReq_OnRequestFailedEvent);
                                webReq.Servlet(jsonString, "AppIdList", new AsyncCallback(FinishWebRequest), true);
                            
                            #endregion 本機APPList 模式
                        }

                        


                        // Runs in both modes once the request has been sent or handled. In local
                        // mode the timer is armed before the servlet reply arrives.
                        SetAutoUpdateTimer();
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { "[LoadAppsIdFromServer] 2 " + ex.Message + Environment.NewLine + ex.StackTrace });
                    }
                });
                // Unlike the other worker threads in this class, this one runs in a
                // single-threaded apartment.
                newThread.SetApartmentState(ApartmentState.STA);
                newThread.Start();
            }
            catch (Exception ex)
            {
                // This catch covers only the synchronous part. Errors on the worker thread are
                // logged with tag "2" inside it.
                Func.SystemLogger(Define.LogStatus.ERROR, "[LoadAppsIdFromServer] 3 " + this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        

        void webReq_OnRequestFailedEvent(object sender, EventArgs e)
        {
            Func.SystemLogger(Define.LogStatus.FAIL, this, new string[] { "webReq_OnRequestFailedEvent" });
        }

        
        /// <summary>
        /// Layout "0" also needs the global EnableAutoUpdateApp setting on. Every layout needs the
        /// AutoUpdateApp property set to "1". The first call starts a one-shot timer after 3
        /// seconds, since a period of 0 means no repeat. Later calls re-arm that timer for 1
        /// second.
        /// </summary>
        private void SetAutoUpdateTimer()
        {
            try
            {

                if (NewAppManager == "0")
                {
                    string enableAutoUpdateApp = Func.GetAppGlobalPermanentData("EnableAutoUpdateApp", "0", false);
                    if (enableAutoUpdateApp == "0")
                    {
                        return;
                    }
                }

                

                if (Func.GetAppCommonProperty("AutoUpdateApp", "0").ToString() == "1")
                {
                    if (autoUpdateTimer == null)
                    {
                        autoUpdateTimer = new Timer(AutoUpdateApp, null, 3000, 0);
                    }
                    else
                    {
                        autoUpdateTimer.Change(1000, 0);
                    }
                }

            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace});
            }
        }

        /// <summary>
        /// This is a System.Threading.Timer callback, so it runs on a pool thread. It reaches the
        /// controls through the blocking Dispatcher.Invoke, so update_queue is filled before
        /// running apps are removed from it.
        /// </summary>
        private void AutoUpdateApp(object state)
        {
            try
            {
                // Clears any earlier cancel request so queued downloads can run.
                DownloadingApp.cancelDownload = false;
                if (NewAppManager == "0")
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                    {
                        // In layout "0", every item flagged hasNewVersion is queued once, and ids
                        // already queued are not added again.
                        foreach (var child in AppList.self.stackPanel1.Children)
                        {
                            var appitem = child as AppListItem;
                            if (appitem != null)
                            {

                                if (appitem.hasNewVersion)
                                {
                                    if (!update_queue.Contains(appitem.appId))
                                    {
                                        update_queue.Add(appitem.appId);
                                    }
                                }
                            }
                        }


                    }));



                    RemoveFromUpdateQueue();

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                    {

                        CheckUpdateQueue();
                    }));

                }
                else if (NewAppManager == "1" || NewAppManager == "2")
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                    {

                        // In layouts "1" and "2", a visible update button marks an app as having a
                        // pending update.
                        foreach (var child in AppManagement.self.stackPanel.Children)
                        {
                            var appitem = child as AppListItemSmall;
                            if (appitem.btn_update.Visibility == Visibility.Visible)
                            {

                                if (!update_queue.Contains(appitem.appId))
                                {
                                    update_queue.Add(appitem.appId);
                                }
                            }
                        }

                    }));

                    // Runs between the two UI passes, so apps whose process is running are dropped
                    // before any of them is marked or started.
                    RemoveFromUpdateQueue();

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                    {
                        foreach (var child in AppManagement.self.stackPanel.Children)
                        {
                            var appitem = child as AppListItemSmall;

                            // Queued items have update and delete disabled. The label changes to
                            // the localized "Waiting" text only if it still shows the "Update"
                            // text.
                            if (update_queue.Contains(appitem.appId))
                            {
                                appitem.btn_update.IsEnabled = false;
                                appitem.btn_delete.IsEnabled = false;
                                if (appitem.btn_update.Content.ToString() == Func.GetResource("APPM.k1804", "Update").ToString())
                                {
                                    appitem.btn_update.Content = Func.GetResource("APPM.k949", "Waiting").ToString();
                                }
                            }
                        }

                        if (NewAppManager == "2")
                        {
                            // In layout "2", each queued large item swaps its execute button for a
                            // disabled install button. That button shows "Waiting" only when the
                            // execute button showed the "Go" or "Execute" text.
                            foreach (var child in list_appListItemBig2)
                            {
                                if (update_queue.Contains(child.appId))
                                {

                                    child.btn_execute.Visibility = Visibility.Collapsed;
                                    child.btn_install.Visibility = Visibility.Visible;
                                    child.btn_install.IsEnabled = false;
                                    if (child.btn_execute.Content.ToString() == Func.GetResource("APPM.k2005", "Go").ToString() || child.btn_execute.Content.ToString() == Func.GetResource("APPM.k2001", "Execute").ToString())
                                    {

                                        child.btn_install.Content = Func.GetResource("APPM.k949", "Waiting").ToString();
                                    }
                                }

                            }
                        }

                        // Starts at most one queued update, on the UI thread.
                        CheckUpdateQueue();

                    }));
                }

                // The timer is disposed after each pass, so the next SetAutoUpdateTimer call
                // creates a new one with the 3-second first delay.
                if (autoUpdateTimer != null)
                {
                    autoUpdateTimer.Dispose();
                    autoUpdateTimer = null;
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
            }

        }
        /// <summary>
        /// Drops from update_queue any app whose running process's executable lies under
        /// AppRootPath + "AppFiles\" + id, so apps in use are not updated. It iterates over a copy
        /// of the queue, so items can be removed during the loop.
        /// </summary>
        private void RemoveFromUpdateQueue()
        {
            Process[] processes = Process.GetProcesses();
            foreach (var p in processes)
            {
                try
                {


                    if (update_queue != null)
                    {
                        foreach (var id in update_queue.ToList())
                        {
                            // Reading MainModule throws for processes this one cannot inspect. The
                            // empty catch below skips those processes.
                            if (p.MainModule.FileName.StartsWith(Prop.AppRootPath + "AppFiles\\" + id))
                            {
                                update_queue.Remove(id);
                            }
                        }

                    }
                }
                catch (Exception)
                {

                }

            }

        }
        /// <summary>
        /// Starts the first queued app that matches a list item, removes its id from the queue, and
        /// returns. It does nothing while any item is updating, so only one update runs at a time.
        /// Queued ids with no matching item stay in the queue. It reads list controls, so it must
        /// run on the UI thread.
        /// </summary>
        public void CheckUpdateQueue()
        {
            try
            {
                if (NewAppManager == "0")
                {
                    foreach (var child in AppList.self.stackPanel1.Children)
                    {
                        var appitem = child as AppListItem;
                        if (appitem != null)
                        {
                            if (appitem.isUpdateing)
                            { return; }
                        }
                    }

                    var removeId = "";
                    foreach (var id in update_queue.ToList())
                    {
                        foreach (var child in AppList.self.stackPanel1.Children)
                        {
                            var appitem = child as AppListItem;
                            if (appitem != null)
                            {

                                if (appitem.appId == id)
                                {
                                    removeId = id;
                                    appitem.DoUpdate(false, false);


                                    update_queue.Remove(removeId);
                                    return;
                                }
                            }
                        }
                    }
                    
                }
                else if (NewAppManager == "1" || NewAppManager == "2")
                {
                    // Layouts "1" and "2" check list_appListItemSmall, not the panel children.
                    foreach (var child in list_appListItemSmall)
                    {
                        if (child.isUpdateing)
                        { return; }
                    }

                    var removeId = "";
                    foreach (var id in update_queue.ToList())
                    {
                        foreach (var child in list_appListItemSmall)
                        {

                            if (child.appId == id)
                            {
                                removeId = id;
                                var need_update_release_note = true;
                                if (update_queue.Contains(id))
                                    need_update_release_note = false;

                                child.DoUpdate(false, false, false, need_update_release_note);
                                update_queue.Remove(removeId);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

        }

        /// <summary>
        /// Callback for the servlet request sent in local-folder mode. A status other than OK is
        /// ignored without logging. A gzip body is decompressed first. The text is decoded with the
        /// charset the response declares and then rebuilds the list, as in URL mode.
        /// </summary>
        private void FinishWebRequest(IAsyncResult result)
        {
            try
            {
                WebRequestState state = (WebRequestState)result.AsyncState;
                System.Net.WebRequest req = state.request;
                using (System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)req.EndGetResponse(result))
                {
                    if (webResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        using (Stream stream = webResponse.GetResponseStream())
                        {
                            string response = null;
                            if (webResponse.ContentEncoding == "gzip")
                            {
                                var gzip = new GZipStream(stream, CompressionMode.Decompress);
                                var reader = new StreamReader(gzip, Encoding.GetEncoding(webResponse.CharacterSet));

                                response = reader.ReadToEnd();
                                reader.Close();

                            }
                            else
                            {
                                var reader = new StreamReader(stream, Encoding.GetEncoding(webResponse.CharacterSet));
                                response = reader.ReadToEnd();
                                reader.Close();
                            }
                            stream.Close();
                            webResponse.Close();

                            if (response != null)
                            {
                                UpdateAppListFromJsonString(response, false);

                                CheckFavoriteApps();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        #endregion
    }
}
