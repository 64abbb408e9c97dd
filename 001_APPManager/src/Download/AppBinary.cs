/*
 * Downloads one app package from the server and installs it into the local app folder or the
 * controller folder, reporting progress and results through events. Download stores the job's
 * details in instance fields and sends a JSON request through WebRequestHelper.
 * AppBinaryFileFinishWebRequest is the asynchronous callback: it streams the response into a temp
 * file, then either extracts it with an external 7z.exe and replaces the app folder, or keeps the
 * zip as appId_version.zip and flags open tabs for update. It then writes the new version into
 * SettingInfo.xml for a negative category, or rewrites AppInfo.xml through the static
 * UpdateAppInfo, which also computes hash values, patches .exe.config settings and saves the app
 * image and icon. The callback reads the fields that Download sets, so Download must run first on
 * an instance, and the shared DownloadingApp.cancelDownload flag can stop work between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using I4Framework;
using I4Framework.Serializable;
using Newtonsoft.Json;
using System.Management;
using System.Windows.Threading;
using System.Windows.Controls;
using SevenZip;
using ProgressEventArgs = SevenZip.ProgressEventArgs;
using Image = System.Drawing.Image;
using Formatting = System.Xml.Formatting;

namespace APPManager.Download
{
    /// <summary>
    /// One instance carries one download job. Download writes the job's state into these fields,
    /// and the web callback reads it later on the completion path.
    /// </summary>
    class AppBinary
    {

        /// <summary>
        /// Set from Download's isReview argument. The same argument is also sent to the server as
        /// the RV value.
        /// </summary>
        public bool IsReview = false;
        /// <summary>
        /// Image that UpdateAppInfo saves as AppImg.png, and may turn into AppImg.ico. When it is
        /// null, neither file is written.
        /// </summary>
        private Image appImage = null;
        /// <summary>
        /// Chosen in Download. It is the passed encoding if one is given; otherwise it is the
        /// encoding named by the app property AppBinaryEncoding, which defaults to UTF8.
        /// </summary>
        public Encoding appEncoding = null;
        /// <summary>
        /// Action text passed to the member action log once the response body has been saved.
        /// </summary>
        private string action;

        public bool isController = false;
        //Total file count and Current file count
        private double total_file_count, current_file_count;

        //Event Declaration
        public delegate void DownloadCompletedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised as soon as the response body is fully written to the temp file. This happens
        /// before extraction and before AppInfo.xml is touched, so OnFailedEvent can still follow
        /// it for the same job.
        /// </summary>
        public event DownloadCompletedDelegate OnDownloadCompletedEvent;
        public delegate void InstalledCompletedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised only when UpdateAppInfo returns true, for a package that is not a controller
        /// package.
        /// </summary>
        public event InstalledCompletedDelegate OnInstalledCompletedEvent;
        public delegate void DownloadFailedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised from every failure point. Its arguments are sometimes null and sometimes an
        /// I4EventArgs carrying FailStopError and the stack trace.
        /// </summary>
        public event DownloadFailedDelegate OnFailedEvent;
        /// <summary>
        /// Written into AppInfo.xml as ServiceKey and into each patched .exe.config ServiceKey
        /// setting. It is also hashed together with appId to form RUNKEY.
        /// </summary>
        public String appSid = "";
        /// <summary>
        /// Written as UID in AppInfo.xml only when it is non-empty. It is also passed to the
        /// registry write together with the main exe path.
        /// </summary>
        public String appUid = "";


        /// <summary>
        /// Created anew by every Download call. Its failure event is routed to
        /// webReq_OnRequestFailedEvent.
        /// </summary>
        public WebRequestHelper webReq;

        public string appId = "", appName = "", appVersion = "", exeFileName = "";
        /// <summary>
        /// Parsed as an integer to pick the install root. A negative value selects
        /// MainContent.controllerPath; zero or positive selects MainContent.AppFilesPath. Where
        /// TryParse is used, an unparsable value counts as 0.
        /// </summary>
        public string appCate = "0";
        /// <summary>
        /// Stored in AppInfo.xml as TIMESTAMP.
        /// </summary>
        public string timeStamp = "";
        /// <summary>
        /// When this is false, the downloaded zip is kept as a file in the app folder and is not
        /// extracted; see the else branch in the callback.
        /// </summary>
        private bool needUnzipFile = true;  //是否為GameSetup
        /// <summary>
        /// Set by the 7z stderr handler when a non-blank error line arrives. It is checked together
        /// with the exit code after 7z ends.
        /// </summary>
        private bool unzipFailed = false;

        /// <summary>
        /// Copied into AppInfo.xml as StatusCode. The values "06" and "08" also set ReviewVer to 1.
        /// </summary>
        public string statusCode = "";

        /// <summary>
        /// Records the job's details and starts the asynchronous request. It returns before any
        /// data arrives; all later work happens in AppBinaryFileFinishWebRequest, which reads the
        /// fields assigned here.
        /// </summary>
        public void Download(string AppId, string AppName, string AppVersion, string TimeStamp, Image AppImage, String act, String uid, String sid, bool isReview, Encoding encode = null, bool needUnzipFile = true)
        {
            appId = AppId;
            appName = AppName;
            appVersion = AppVersion;
            appImage = AppImage;
            action = act;
            appUid = uid;
            appSid = sid;
            timeStamp = TimeStamp; //原TTL
            // The parameter has the same name as the field, so this. is needed to store the value.
            this.needUnzipFile = needUnzipFile;
            IsReview = isReview;
            if (encode == null)
            {
                appEncoding = Encoding.GetEncoding(I4Framework.Func.GetAppProperty("AppBinaryEncoding", "UTF8").ToString());
            }
            else
            {
                appEncoding = encode;
            }

            try
            {
                webReq = new WebRequestHelper(MainContent.ServerURL, "servlet", "00servlet");
                webReq.appid = appId;

                // The server resolves the package location from this JSON, for example
                // {"ID":"A1","RV":false,"VER":"2.0"}.
                Dictionary<string, object> dictParam = new Dictionary<string, object>();

                //轉成json送到Server，讓Server解析URL
                dictParam["ID"] = AppId;
                dictParam["RV"] = isReview;
                dictParam["VER"] = AppVersion;
                string param = JsonConvert.SerializeObject(dictParam);

                // The failure handler is attached before the request starts, so a request failure
                // reported by the helper reaches OnFailedEvent.
                webReq.OnRequestFailedEvent += new WebRequestHelper.RequestFailedDelegate(webReq_OnRequestFailedEvent);
                // Starts the AppBinary servlet call with AppBinaryFileFinishWebRequest as the
                // completion callback.
                webReq.Servlet(param, "AppBinary", AppBinaryFileFinishWebRequest, false);

            }
            catch (Exception e)
            {
                // An error while building or starting the request is logged and reported as a
                // failure. No callback follows in that case.
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                OnFailedEvent(this, null);
            }
        }
        /// <summary>
        /// Turns a helper-level request failure into this object's OnFailedEvent, with this object
        /// as the sender and null arguments.
        /// </summary>
        void webReq_OnRequestFailedEvent(object sender, EventArgs e)
        {
            OnFailedEvent(this, null);
        }

        /// <summary>
        /// Completion callback for the download. Phase one reads the response into a temp file and
        /// extracts or stores it. Phase two, after the response is disposed, writes version data
        /// and raises the installed or failed event. Every exception is caught by the outermost try
        /// and becomes OnFailedEvent.
        /// </summary>
        private void AppBinaryFileFinishWebRequest(IAsyncResult result)
        { //讀取apGet sever回傳的結果
            I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "[AppBinaryFileFinishWebRequest] start "+appId);
            try{
            String AbsoluteAppPath = "";

            // The final install folder. For example, appId "A1" with category "0" gives
            // AppFilesPath + "A1\\", and category "-1" gives controllerPath + "A1\\".
            int icate = 0;
            Int32.TryParse(appCate, out icate);
            if (icate < 0)
            {
                AbsoluteAppPath = MainContent.controllerPath + appId + "\\";
            }
            else
            {
                AbsoluteAppPath = MainContent.AppFilesPath + appId + "\\";
            }

            // The state object comes from WebRequestHelper. It carries the request, the info and
            // progress callbacks, and the transfer start time used for the speed figure.
            WebRequestState state = (WebRequestState)result.AsyncState;
            WebRequest request = state.request;
            string status = "";
            string contentLen = "";

            // EndGetResponse finishes the request. HttpWebRequest throws WebException for HTTP
            // error statuses, and that exception lands in the outermost catch.
            using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result))
            {
                state.response = response;
                status = response.StatusDescription;
                state.totalBytes = state.response.ContentLength;

                //取得檔案大小
                contentLen = state.response.ContentLength.ToString();

                // The status text and the length string are passed to respInfoCB only when the
                // server supplied a status description.
                if (status != "")
                {
                    state.respInfoCB(status, contentLen);
                }
                
                // A response other than 200 OK goes to the else branch below and fails without its
                // body being read.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream streamResponse = response.GetResponseStream())
                    {
                        state.streamResponse = streamResponse;
                        
                        // GetTempFileName creates an empty, uniquely named file in the user's temp
                        // folder. File.Create then reopens it for writing from the start.
                        string tmp_path = Path.GetTempFileName();
                        using (FileStream fs = File.Create(tmp_path))
                        {
                            try
                            {
                                int read = 0;
                                int bytesRead = 0;
                                byte[] buffer = new byte[8192];
                                // Each chunk of up to 8 KB updates progress. With totalBytes
                                // 16384, after 4096 bytes percentDone is 25. The speed figure is
                                // bytes*100/(ms*1024), so 1,024,000 bytes after 1000 ms gives 100.
                                while ((read = streamResponse.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fs.Write(buffer, 0, read);
                                    bytesRead += read;

                                    state.bytesRead = bytesRead;
                                    double percentDone = ((double)state.bytesRead / (double)state.totalBytes) * 100;
                                    TimeSpan ts = DateTime.Now - state.transferStart;
                                    double bytesPerSecond = state.bytesRead * 100f / (ts.TotalMilliseconds * 1024);
                                    state.progCB(state.bytesRead, percentDone, bytesPerSecond);
                                }
                                // The file is closed here because File.Create opened it without
                                // sharing. 7z.exe and File.Copy need to read tmp_path in the steps
                                // that follow.
                                fs.Close();
                                streamResponse.Close();
                                response.Close();

                                //== 20200612 Log紀錄下載
                                LogMemberAction LOG = new LogMemberAction();
                                // Records this download for the logged-in member, with the app id,
                                // version, regions and action text.
                                LOG.LogAction(MainContent.login_id, appId, appVersion, MainContent.AppRegions, this.action);
                                //== 20200612 Log紀錄下載

                                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "[AppBinaryFileFinishWebRequest] OnDownloadCompletedEvent " + appId);
                                OnDownloadCompletedEvent(this, null);

                                // Extraction path: unpack to a temp folder, back up logs, replace
                                // the app folder, then copy the files in.
                                if (needUnzipFile)
                                {
                                    //必須先解壓縮到暫存資料夾，之後需要砍掉AppFiles內的舊檔案
                                    if (!DownloadingApp.cancelDownload)
                                    {
                                        // When a cancel has been requested, extraction is skipped
                                        // entirely. The same flag is checked again before the
                                        // install step.
                                        I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "App下載完成，開始解壓縮到 Temp 目錄 " + appId);

                                        String tempPath = I4Framework.Prop.AppRootPath + "Temp";
                                        if (!Directory.Exists(tempPath))
                                        {
                                            Directory.CreateDirectory(tempPath);
                                        }

                                        // Extraction goes to AppRootPath\Temp\<appId>. A folder
                                        // left by an earlier run is deleted and recreated, so
                                        // stale files never mix with the new package.
                                        String tempUnzipPath = tempPath + "\\" + appId;
                                        if (!Directory.Exists(tempUnzipPath))
                                        {
                                            Directory.CreateDirectory(tempUnzipPath);
                                        }
                                        else
                                        {
                                            MainContent.DeleteDirectory(tempUnzipPath, this);
                                            Directory.CreateDirectory(tempUnzipPath);
                                        }

                                        //  解壓縮檔案
                                        try
                                        {
                                            String path = tempUnzipPath;
                                            String zipFile = tmp_path;
                                            // The external 7z.exe under AppRootPath\7z is
                                            // required. If it is missing, the job fails before the
                                            // old app folder is touched.
                                            String fn = I4Framework.Prop.AppRootPath + "7z\\7z.exe";    //改用7-Zip
                                            if (File.Exists(fn))
                                            {
                                                Process process7z = new Process();
                                                process7z.StartInfo.FileName = fn;                                           //路徑=7-Zip的路徑
                                                // 7-Zip switches: x extracts with folder paths, -o
                                                // sets the output folder (no space after it), -y
                                                // answers yes to prompts such as overwrite, and
                                                // -bsp1 sends progress percentages to stdout for
                                                // process7z_OutputDataReceived.
                                                process7z.StartInfo.Arguments = "x \"" + zipFile + "\" -o\"" + path + "\" -y -bsp1";                       //參數
                                                // UseShellExecute must be false for output
                                                // redirection to work. CreateNoWindow keeps the
                                                // console window hidden.
                                                process7z.StartInfo.UseShellExecute = false;
                                                process7z.StartInfo.RedirectStandardOutput = true;
                                                process7z.StartInfo.RedirectStandardError = true;
                                                process7z.StartInfo.CreateNoWindow = true;
                                                process7z.OutputDataReceived += new DataReceivedEventHandler(process7z_OutputDataReceived);//輸出事件
                                                process7z.ErrorDataReceived += new DataReceivedEventHandler(process7z_ErrorDataReceived);//錯誤事件
                                                process7z.Start();
                                                // Asynchronous line reading can only start after
                                                // Start. Both streams are drained, so neither pipe
                                                // fills up and stalls 7z.
                                                process7z.BeginOutputReadLine();
                                                process7z.BeginErrorReadLine();
                                                // The parameterless WaitForExit also waits for the
                                                // redirected output events to finish, so unzipFailed
                                                // has its final value when it is checked.
                                                process7z.WaitForExit();
                                                // A non-zero exit code or any non-blank stderr line
                                                // counts as failure. In that case the old app folder
                                                // is left as it was.
                                                if (unzipFailed || process7z.ExitCode != 0)
                                                {
                                                    I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, "解壓縮失敗 ExitCode=" + process7z.ExitCode);
                                                    OnFailedEvent(this, null);
                                                    response.Close();
                                                    return;
                                                }

                                                // After 7z succeeds, the unzip progress bar is
                                                // pushed to 100 and the thread pauses 300 ms before
                                                // moving the files.
                                                I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.SendMessageToApp, 100, "UpdateUnzipProgressBarValue" + appId);
                                                Thread.Sleep(300);
                                            }
                                            else
                                            {
                                                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "解壓縮失敗 7z.exe 不存在");
                                                OnFailedEvent(this, null);
                                                response.Close();
                                                return;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Any exception while starting or waiting on 7z fails
                                            // the job with FailStopError, before the app folder is
                                            // changed.
                                            I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, "解壓縮失敗" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                                            OnFailedEvent(this, new I4EventArgs(I4Framework.Define.Status.FailStopError, ex.StackTrace));
                                            response.Close();
                                            return;
                                        }

                                        I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "App解壓縮成功 " + appId);

                                        //== 20200715, Backup App.zip from Temp, for others services...
                                        File.Copy(tmp_path, MainContent.AppFilesPath + appId + ".bak.zip", true);

                                        // BackupAppLog reads the old AppInfo.xml and Logs folder,
                                        // so it must run before DeleteDirectory removes them.
                                        if (Directory.Exists(AbsoluteAppPath))
                                        {
                                            //==刪除舊檔案前，將Logs備份起來
                                            BackupAppLog();
                                            MainContent.DeleteDirectory(AbsoluteAppPath, this);
                                        }

                                        I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "從Temp將檔案搬移到AppFiles " + appId);

                                        //===將解壓縮的檔案Copy到AppFiles資料夾
                                        DirectoryInfo tempDir = new DirectoryInfo(tempUnzipPath);
                                        // CopyTo returns the number of files copied. The temp
                                        // folder is removed either way, and a count of zero or
                                        // less fails the job, for example when the archive
                                        // extracted no files.
                                        int copyFilesCount = MainContent.CopyTo(tempDir, AbsoluteAppPath, true);
                                        //刪除Temp的解壓縮暫存目錄
                                        MainContent.DeleteDirectory(tempUnzipPath, this);

                                        if (copyFilesCount <= 0)
                                        {
                                            OnFailedEvent(this, null);
                                            return;
                                        }
                                    }
                                }
                                else
                                {   //GameSetup不需要解壓縮，直接Copy
                                    //如果原本就有App zip檔，都要先刪除Branch不是本次下載的，否則程式下次啟動，仍會卡在Decompress的程序裡，因程式會以Branch為第一優先應該執行的版本
                                    String appFolder = "";
                                    // Zip-only path: the package is stored as
                                    // <appId>_<version>.zip in the category's folder, for example
                                    // A1_2.0.zip. Before that, every .zip in that folder whose
                                    // name starts with appId is deleted.
                                    if(Int32.Parse(appCate) < 0) {
                                        appFolder = MainContent.controllerPath;
                                    }
                                    else {
                                        appFolder = MainContent.AppFilesPath;
                                    }

                                    DirectoryInfo dir = new DirectoryInfo(appFolder);//根目錄
                                    FileInfo[] files = dir.GetFiles();//根目錄下的所有檔案
                                    foreach (FileInfo f in files)
                                    {
                                        // The extension test ignores case through ToLower, while
                                        // the name prefix test is case-sensitive.
                                        if (f.Extension.ToLower() == ".zip" && f.Name.StartsWith(appId))
                                        {
                                            File.Delete(f.FullName);
                                        }
                                    }
                                    // The copy overwrites a file of the same name, so downloading
                                    // the same version again replaces it.
                                    File.Copy(tmp_path, appFolder + appId + "_" + appVersion + ".zip", true);

                                    //== 20200120
                                    MainContent.self.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                                    {
                                        // Runs later on the UI thread through BeginInvoke, because
                                        // WPF tab headers may only be changed there. This callback
                                        // does not wait for it and goes straight on to the install
                                        // step.
                                        try
                                        {
                                            bool needElevenShowUpdate = false;
                                            // A tab on page8 counts as a match when its Tag
                                            // Hashtable has this APPID. The header gets the "Need
                                            // update" text only when the tag also holds a non-null
                                            // UserControl under UC.
                                            foreach (TabItem item in MainContent.page8.tabControl.Items)
                                            {
                                                Hashtable itemObj = item.Tag as Hashtable;
                                                if (itemObj != null && itemObj["APPID"].ToString() == appId)
                                                {
                                                    needElevenShowUpdate = true;
                                                    if (itemObj.ContainsKey("UC"))
                                                    {
                                                        UserControl uc = itemObj["UC"] as UserControl;
                                                        if (uc != null)
                                                        {
                                                            item.Header = itemObj["NAME"].ToString() + "(" + I4Framework.Func.GetResource("APPM.k1302", "Need update").ToString() + ")";
                                                        }
                                                    }
                                                }
                                            }
                                            // One tray message is shown if any tab matched, using
                                            // the resource text that falls back to "Please restart
                                            // system to update".
                                            if (needElevenShowUpdate) {
                                                MainContent.self.ShowSystemTrayMessage(appName, I4Framework.Func.GetResource("APPM.k1301", "Please restart system to update").ToString(), appId, appVersion, false);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // An error in the UI-thread block is logged and
                                            // reported as a FailStopError failure, possibly after
                                            // the installed event has already been raised.
                                            I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                                            OnFailedEvent(this, new I4EventArgs(I4Framework.Define.Status.FailStopError, ex.StackTrace));
                                        }
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any error while writing, extracting or copying is logged and
                                // fails the job. The return skips the install step.
                                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                                OnFailedEvent(this, new I4EventArgs(I4Framework.Define.Status.FailStopError, ex.StackTrace));
                                return;
                             
                            }
                        }
                    }
                }
                else
                {
                    // The body is not read; the job fails and the install step is skipped.
                    OnFailedEvent(this, null);
                    response.Close();
                    return;
                }
            }

            try
            {
                // Second phase, which runs after the response is disposed. It writes version data
                // unless a cancel was requested, in which case no event is raised here at all.
                if (!DownloadingApp.cancelDownload)
                {
                    int ic = 0;
                    Int32.TryParse(appCate, out ic);
                    // Controller packages (negative category) only have VERSION updated in
                    // SettingInfo.xml, and raise no installed event. If that file is absent,
                    // nothing happens.
                    if (ic < 0)
                    {
                        String serviceInfoXMLFileName = AbsoluteAppPath + "SettingInfo.xml";
                        if (File.Exists(serviceInfoXMLFileName))
                        {
                            Property<string, string> p = new Property<string, string>();
                            XmlTextReader stmReaderPropertyXML = new XmlTextReader(serviceInfoXMLFileName);
                            p.ReadXml(stmReaderPropertyXML);
                            stmReaderPropertyXML.Close();

                            p["VERSION"] = appVersion;
                            // The whole property set is written back as indented UTF-8, replacing
                            // the file's contents.
                            XmlTextWriter stmReaderPropertyXMLWrite = new XmlTextWriter(serviceInfoXMLFileName, Encoding.UTF8);
                            stmReaderPropertyXMLWrite.Formatting = Formatting.Indented;
                            p.WriteXml(stmReaderPropertyXMLWrite);
                            stmReaderPropertyXMLWrite.Close();
                        }
                    }
                    else
                    {
                        String appinfoFileName = AbsoluteAppPath + "AppInfo.xml";
                        I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "[AppBinaryFileFinishWebRequest] write AppInfo.xml " + appinfoFileName);
                        // For other categories, AppInfo.xml must exist in the install folder for
                        // the install to count.
                        if (File.Exists(appinfoFileName))
                        {
                            //===開始設定AppInfo.xml===
                            bool updated = UpdateAppInfo(appinfoFileName, appId, appName, appVersion, appCate, timeStamp, appUid, statusCode, appSid, appImage);
                            //== 20200310, 要主動更新XPL，才有安裝個數
                            MainContent.self.UpdateXPL(appId);
                            // UpdateXPL runs whether or not the update succeeded. Only
                            // UpdateAppInfo's result chooses between the installed event and the
                            // failed event.
                            if (updated)
                            {
                                OnInstalledCompletedEvent(this, null);
                            }
                            else
                            {
                                OnFailedEvent(this, null);
                            }
                        }
                        else
                        {
                            I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "[AppBinaryFileFinishWebRequest] AppInfo.xml not exist " + appinfoFileName);
                            // A missing AppInfo.xml clears the shared cancel flag, shows the k911
                            // resource message and fails the job.
                            DownloadingApp.cancelDownload = false;
                            System.Windows.MessageBox.Show(I4Framework.Func.GetResource("APPM.k911").ToString());
                            OnFailedEvent(this, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                // Errors in the version-writing step are logged and reported, after the
                // download-completed event has already been raised.
                OnFailedEvent(this, null);
            }
            }
            catch (Exception e)
            {
                // Outermost catch for everything above, including exceptions thrown by
                // EndGetResponse.
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                OnFailedEvent(this, null);
            }
        }

        /// <summary>
        /// 處理7z解壓縮的錯誤事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void process7z_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Every stderr line is traced. Data is null at end of stream, and blank lines are
            // ignored, so only real text sets unzipFailed.
            try
            {
                Trace.WriteLine("[process7z_ErrorDataReceived] " + e.Data);
                if (e.Data != null && e.Data.Trim().Length > 0)
                {
                    unzipFailed = true;
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 處理7z解壓縮的進度事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void process7z_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // With -bsp1, 7z writes lines such as " 45% 3 - a.dll". The text before the first % is
            // parsed, so 45 is sent to the unzip progress bar; lines with no number before the %
            // fail TryParse and are dropped.
            try
            {
                //e.Data 解壓縮時的顯示文字  "97%  7 abc.file"
                if (e.Data != null && e.Data.Length > 0 && e.Data.IndexOf("%") >= 0)
                {
                    String[] spStr = e.Data.Split(new char[] { '%' });
                    double dbl = 0;
                    if (Double.TryParse(spStr[0], out dbl))
                    {
                        I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.SendMessageToApp, dbl, "UpdateUnzipProgressBarValue" + appId);
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Forwards a SevenZip library extraction event's PercentDone to the same unzip progress
        /// message that the 7z.exe output handler sends.
        /// </summary>
        void extrator_Extracting(object sender, ProgressEventArgs e){
            double val = e.PercentDone;
            I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.SendMessageToApp, val, "UpdateUnzipProgressBarValue" + appId);
        }

        /// <summary>
        /// Draws img into a size-by-size square and returns it as an Icon. When keepAspectRatio is
        /// true, the image is scaled to fit and centred, and the rest of the square stays
        /// transparent.
        /// </summary>
        public static Icon MakeIcon(Image img, int size, bool keepAspectRatio)
        {
            Bitmap square = new Bitmap(size, size); // create new bitmap
            Graphics g = Graphics.FromImage(square); // allow drawing to it

            int x, y, w, h; // dimensions for new image

            // Without aspect keeping, or for a square source, the image is stretched to fill the
            // whole square.
            if (!keepAspectRatio || img.Height == img.Width)
            {
                // just fill the square
                x = y = 0; // set x and y to 0
                w = h = size; // set width and height to size
            }
            else
            {
                // work out the aspect ratio
                float r = (float)img.Width / (float)img.Height;

                // set dimensions accordingly to fit inside size^2 square
                if (r > 1)
                { // w is bigger, so divide h by r
                    // Landscape example: 200x100 into 96 gives r = 2, so w = 96, h = 48 and y =
                    // 24, leaving equal bands above and below.
                    w = size;
                    h = (int)((float)size / r);
                    x = 0; y = (size - h) / 2; // center the image
                }
                else
                { // h is bigger, so multiply w by r
                    // Portrait example: 100x200 into 96 gives r = 0.5, so w = 48, h = 96 and x =
                    // 24.
                    w = (int)((float)size * r);
                    h = size;
                    y = 0; x = (size - w) / 2; // center the image
                }
            }

            // make the image shrink nicely by using HighQualityBicubic mode
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(img, x, y, w, h); // draw image with specified dimensions
            g.Flush(); // make sure all drawing operations are complete

            // The icon is made from an HICON created from the square bitmap. A Bitmap built from
            // width and height alone is 32bpp ARGB and starts fully transparent, which gives the
            // empty margins.
            return Icon.FromHandle(square.GetHicon());
        } //end MakeIcon

        // 將圖片轉為ico檔
        public static void PictureToIcon(string picturefile, string iconfile, int iconsize)
        {
            // Converts an image file to a .ico file: it loads the picture, draws it with MakeIcon
            // at 96 pixels keeping the aspect ratio, and saves the icon stream. Any error is only
            // logged.
            try
            {
                Icon icon;

                Image img = Image.FromFile(picturefile, true);

                // 產生icon等比例縮圖檔
                Bitmap bmp = new Bitmap(iconsize, iconsize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                icon = MakeIcon(img, 96, true);

                FileStream file = File.Create(iconfile);
                icon.Save(file);
                file.Close();

                icon.Dispose();
                bmp.Dispose();
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void LogFinishWebRequest(IAsyncResult result)
        {
        }

        /// <summary>
        /// Packs the current app's Logs folder into a timestamped archive before the app folder is
        /// replaced. It reads APPDIR from the existing AppInfo.xml; if that file or the Logs folder
        /// is missing, it does nothing.
        /// </summary>
        private void BackupAppLog()
        {
            try
            {
                //get app info
                String abAppPath = "";

                int icate = 0;
                Int32.TryParse(appCate, out icate);
                if (icate < 0)
                {
                    abAppPath = MainContent.controllerPath + appId + "\\";
                }
                else
                {
                    abAppPath = MainContent.AppFilesPath + appId + "\\";
                }

                String appinfoFileName = abAppPath + "AppInfo.xml";

                if (File.Exists(appinfoFileName))
                {
                    //===讀取AppInfo.xml中的設定===
                    Property<String, String> appProp = new Property<String, String>();
                    XmlTextReader reader = new XmlTextReader(appinfoFileName);
                    appProp.ReadXml(reader);
                    reader.Close();

                    // The logs are expected at <app folder>\<APPDIR>\Logs, with APPDIR taken from
                    // the old AppInfo.xml.
                    String appLogFolder = abAppPath + appProp["APPDIR"] + "\\Logs";
                    if (Directory.Exists(appLogFolder))
                    {
                        // Backups always go to AppFilesPath\<appId>_Logs\, whatever the category.
                        String logBackupFolder = MainContent.AppFilesPath + appId + "_Logs\\";
                        if (!Directory.Exists(logBackupFolder))
                        {
                            Directory.CreateDirectory(logBackupFolder);
                        }

                        String sourceFolder = appLogFolder;
                        String targetFolder = logBackupFolder;
                        // This local appName hides the field of the same name and only names the
                        // archive: appId, then "_Logs_ " with its trailing space, then a timestamp
                        // formatted as yyyyMMdd_HHmmss.
                        String appName = appId + "_Logs_ " + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                        APPManager.API.Common.PackFiles(sourceFolder, targetFolder, appName);
                    }
                    //===備份舊有的Logs====
                }
            }
            catch (Exception e)
            {
                // A failed backup is only logged, so the caller goes on to delete the old folder
                // anyway.
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, null, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        //寫入 AppInfo.xml檔。
        public static bool UpdateAppInfo(string appinfoFileName, string appId, string appName, string appVersion, string appCate, string timeStamp, string appUid, string statusCode, string appSid, Image appImage)
        {
            // Rewrites AppInfo.xml for an installed app and patches related files. It returns
            // false if the file is missing, the main exe is missing, or any unexpected exception
            // occurs; otherwise it returns true.
            try
            {
            if (File.Exists(appinfoFileName))
            {
                //===讀取AppInfo.xml中的設定===
                Property<String, String> appProp = new Property<String, String>();
                XmlTextReader reader = new XmlTextReader(appinfoFileName);
                appProp.ReadXml(reader);
                reader.Close();

                //===開始設定AppInfo.xml===
                appProp["APPNAME"] = appName;
                // Name, version, install date in current-culture format, category and timestamp
                // are always overwritten. UID is overwritten only when a non-empty one is given,
                // so an existing UID is otherwise kept.
                appProp["APPVER"] = appVersion;
                appProp["DATE"] = DateTime.Now.ToString();
                appProp["CATE"] = appCate;
                appProp["TIMESTAMP"] = timeStamp;
                if (appUid != "")
                {
                    appProp["UID"] = appUid;
                }

                // The exe path is always built under AppFilesPath. The callback in this class only
                // calls this method for non-negative categories.
                String absoluteAppPath = MainContent.AppFilesPath + appId + "\\";
                String appEXEName = absoluteAppPath + appProp["APPDIR"] + "\\" + appProp["APPEXE"];

                // Only the status codes "06" and "08" mark the entry with ReviewVer 1; every other
                // value, including empty, gives 0.
                if (statusCode == "06" || statusCode == "08")
                {
                    appProp["ReviewVer"] = "1";
                }
                else
                {
                    appProp["ReviewVer"] = "0";
                }

                appProp["StatusCode"] = statusCode;

                //====檢查AppEXE是否存在=
                FileInfo fEXE = new FileInfo(appEXEName);
                // If the main exe is missing, a message is shown and false is returned before
                // AppInfo.xml is written, so the file keeps its old contents.
                if (!fEXE.Exists)
                {
                    I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, null, appProp["APPEXE"] + " not exist");
                    MessageBox.Show(appProp["APPEXE"] + I4Framework.Func.GetResource("APPM.k910").ToString());
                    return false;
                }
                //===注意====
                //APP.Binary.process.Dirctory+APP.Binary.Process.Exe+VERSION+檔案大
                StringBuilder strMD5 = new StringBuilder();
                // SIGN is the Base64 MD5 of the exe path with its first AppRootPath.Length
                // characters removed, then the version, then the exe size in bytes. For example,
                // "AppFiles\A1\bin\a.exe", "2.0" and 5120 hash the UTF-8 text
                // "AppFiles\A1\bin\a.exe2.05120".
                strMD5.Append(appEXEName.Substring(I4Framework.Prop.AppRootPath.Length)).Append(appVersion);
                strMD5.Append(fEXE.Length);

                MD5 appSignMD5 = MD5.Create();
                Byte[] UTF8strMD5 = Encoding.UTF8.GetBytes(strMD5.ToString());
                appProp["SIGN"] = Convert.ToBase64String(appSignMD5.ComputeHash(UTF8strMD5));
                Byte[] UTF8UidString = Encoding.UTF8.GetBytes(appId + appSid);
                // RUNKEY is the Base64 MD5 of appId followed by appSid, 24 characters for the
                // 16-byte hash. ComputeHash can be called again on the same MD5 object for this
                // second hash.
                appProp["RUNKEY"] = Convert.ToBase64String(appSignMD5.ComputeHash(UTF8UidString));

                appProp["APPID"] = appId;
                appProp["ServiceKey"] = appSid;

                //===將所有的檔名都轉換寫入app.xml內的設定檔,需要檢查檔案簽章使用====
                List<String> EXEFileList = new List<string>();
                // EXELIST is split on commas, and entries that are blank after trimming are
                // skipped. For example, "b.exe,,c.exe" yields two paths under the app's APPDIR;
                // each entry is used as written.
                if (appProp.ContainsKey("EXELIST"))
                {
                    String AppEXEList = appProp["EXELIST"];
                    String[] EXEA = AppEXEList.Split(',');
                    for (int i = 0; i < EXEA.Length; i++)
                    {
                        if (EXEA[i].Trim().Length > 0)
                        {
                            EXEFileList.Add(absoluteAppPath + appProp["APPDIR"] + "\\" + EXEA[i]);
                        }
                    }
                }
                //===將所有的檔名都轉換寫入app.xml內的設定檔,需要檢查檔案簽章使用====

                XmlTextWriter wAppInfoXML = new XmlTextWriter(appinfoFileName, Encoding.UTF8);
                // All property changes are written in one pass as indented UTF-8, replacing the
                // file's previous contents.
                wAppInfoXML.Formatting = Formatting.Indented;
                appProp.WriteXml(wAppInfoXML);
                wAppInfoXML.Close();

                //===將UID寫入到Registry控制程式是否在執行中
                try
                {
                    // A failed registry write is logged and shown in a message box, but it does
                    // not make the update return false.
                    I4Framework.Func.WriteRegistry(appUid, appEXEName);
                }
                catch (Exception e)
                {
                    I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, null, e.Message + Environment.NewLine + e.StackTrace);
                    MessageBox.Show(e.ToString());
                }
                //===將UID寫入到Registry控制程式是否在執行中

                //==== 20160316 Start: 加入App.exe.config的服務
                //====
                String appEXEConfigName = appEXEName + ".config";
                // The main exe's .config gets the settings AppManager, AppManagerRegister,
                // AppManagerRegion, AppID, AppVersion and ServiceKey. Settings it lacks are
                // skipped, and a parse error is only logged.
                if (File.Exists(appEXEConfigName))
                {
                    try
                    {
                        //===APPManager===
                        XDocument doc = XDocument.Load(appEXEConfigName);
                        // Each setting is found by its name attribute, and the document is saved
                        // after every change. A later error therefore still leaves the earlier
                        // edits on disk.
                        XElement e1 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "AppManager").FirstOrDefault();
                        if (e1 != null)
                        {
                            e1.Element("value").Value = I4Framework.Prop.AppRootPath; //modified value
                            doc.Save(appEXEConfigName);
                        }

                        //== 20200224 AppConfig加入ID與Region
                        XElement e4 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "AppManagerRegister").FirstOrDefault();
                        if (e4 != null)
                        {
                            e4.Element("value").Value = I4Framework.Prop.AppID; //modified value
                            doc.Save(appEXEConfigName);
                        }

                        XElement e5 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "AppManagerRegion").FirstOrDefault();
                        if (e5 != null)
                        {
                            e5.Element("value").Value = I4Framework.Func.GetAppGlobalPermanentData("REGIONS").ToString(); //modified value
                            doc.Save(appEXEConfigName);
                        }


                        //===AppID===
                        XElement e2 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "AppID").FirstOrDefault();
                        if (e2 != null)
                        {
                            e2.Element("value").Value = appId; //modified value
                            doc.Save(appEXEConfigName);
                        }

                        //===AppVersion===
                        XElement e3 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "AppVersion").FirstOrDefault();
                        if (e3 != null)
                        {
                            e3.Element("value").Value = appVersion; //modified value
                            doc.Save(appEXEConfigName);
                        }

                        //===ServiceKey===
                        XElement e6 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "ServiceKey").FirstOrDefault();
                        if (e6 != null)
                        {
                            e6.Element("value").Value = appSid; //modified value
                            doc.Save(appEXEConfigName);
                        }
                    }
                    catch (Exception e)
                    {
                        I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, null, e.Message + Environment.NewLine + e.StackTrace);
                    }
                }

                // Each extra exe listed in EXELIST has its .config patched in the same way, with a
                // shorter set of settings. Exes without a .config file are skipped.
                foreach (String str in EXEFileList)
                {
                    appEXEConfigName = str + ".config";
                    if (File.Exists(appEXEConfigName))
                    {
                        FileInfo fexe = new FileInfo(str);
                        String fName = fexe.Name;
                        try
                        {
                            //===APPManager===
                            XDocument doc = XDocument.Load(appEXEConfigName);
                            XElement e1 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "AppManager").FirstOrDefault();
                            if (e1 != null)
                            {
                                e1.Element("value").Value = I4Framework.Prop.AppRootPath; //modified value
                                doc.Save(appEXEConfigName);
                            }

                            //===AppID===
                            XElement e2 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "AppID").FirstOrDefault();
                            if (e2 != null)
                            {
                                // An extra exe gets an AppID built from appId and its own file
                                // name, for example A1.b.exe.
                                e2.Element("value").Value = appId + "." + fName; //modified value
                                doc.Save(appEXEConfigName);
                            }

                            //===ServiceKey===
                            XElement e3 = doc.Descendants("setting").Where(f => (string)f.Attribute("name") == "ServiceKey").FirstOrDefault();
                            if (e3 != null)
                            {
                                e3.Element("value").Value = appSid; //modified value
                                doc.Save(appEXEConfigName);
                            }
                        }
                        catch (Exception e)
                        {
                            I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, null, e.Message + Environment.NewLine + e.StackTrace);
                        }
                    }
                }
                //====
                //==== End: 加入App.exe.config的服務


                //===儲存Image必須先建立App目錄===
                String imageFile = absoluteAppPath + "AppImg.png";
                // The image is written as PNG into the app folder, overwriting any earlier
                // AppImg.png.
                if (appImage != null)
                {
                    appImage.Save(imageFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                // An icon is generated only when AppInfo.xml names no APPICO, an image was given
                // and AppImg.ico does not exist yet. It is built from the PNG saved just above, so
                // that save must come first.
                if (!appProp.ContainsKey("APPICO") && appImage != null)
                {
                    bool create_ico = false;

                    String ico_file = absoluteAppPath + "AppImg.ico";
                    if (!File.Exists(ico_file) && create_ico == false)
                    {
                        PictureToIcon(imageFile, ico_file, appImage.Size.Width);
                    }
                }

                // true means AppInfo.xml was rewritten; config and icon steps may still have
                // logged errors.
                return true;
            }
            return false;
            }
            catch (Exception e)
            {
                // Any other exception, for example while reading or writing AppInfo.xml or saving
                // the image, is logged and returns false.
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.ERROR, null, e.Message + Environment.NewLine + e.StackTrace);
                return false;
            }
        }
    }
}
