/*
 * Downloads a versioned zip for a named app into AppRootPath\Update and records the version in
 * update.xml. Download stops at once when update.xml is missing. It reports completion straight
 * away when that version's zip already exists, ignores a repeat request already in flight, and
 * aborts in-flight downloads of other versions of the same name. Two static collections shared by
 * every instance track in-flight requests by the key "name-version". The success callback streams
 * the body to a temp file with progress callbacks, moves it into place, updates update.xml and
 * raises OnDownloadCompletedEvent.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using I4MCoreAPI;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using I4Framework;
using I4Framework.Serializable;
using System.Xml;

namespace APPManager.Download
{
	/// <summary>
	/// Description of AppManagerBinary.
	/// </summary>
	class AppManagerBinary
	{
		/// <summary>
		/// name, server_ver and verkey are set by Download and read by the callbacks to rebuild the
		/// "name-version" key. Calling Download again on the same instance changes which key the
		/// callbacks clear.
		/// </summary>
		private String name = "";
		private String verkey = "";
		private String server_ver = "";
		private System.Text.Encoding encoding;
		
		public delegate void DownloadCompletedDelegate(object sender, EventArgs e);
		public event DownloadCompletedDelegate OnDownloadCompletedEvent;
		
		public delegate void DownloadFailedDelegate(object sender, EventArgs e);
		public event DownloadFailedDelegate OnFailedEvent;

        // list_downloading_key 에 담긴 app 이 다운로드중
        public static List<String> list_downloading_key = new List<String>();
        /// <summary>
        /// Maps each in-flight "name-version" key to its helper, so a later request for a newer
        /// version can abort it.
        /// </summary>
        public static Dictionary<String, WebRequestHelper> dict_webreq = new Dictionary<string, WebRequestHelper>();
        public WebRequestHelper webReq;
		
		public AppManagerBinary()
		{
		}
		
		public void Download(String Name, String Version, String VerKey)
		{
            Func.SystemLogger(Define.LogStatus.LOG_I4MGR, this, new string[] { "[Download] Name=" + Name + " Version=" + Version }); 
            
            // Without update.xml, the method returns before any event is raised.
            String update_ini = Prop.AppRootPath + "update.xml";
            if (File.Exists(update_ini) == false)
                return;
			name = Name;
			server_ver = Version;
			verkey = VerKey;
			encoding = System.Text.Encoding.GetEncoding(Func.GetAppProperty("AppBinaryEncoding", "UTF8").ToString());

			String temp_path = "";
			temp_path = Prop.AppRootPath + "Update\\";
			
            // For Name "Foo" and Version "1.2.0", this checks AppRootPath\Update\Foo.1.2.0.zip.
            if (File.Exists(temp_path + name + "." + server_ver + ".zip"))
            {
                Func.SystemLogger(Define.LogStatus.LOG_I4MGR, this, new string[] { "[Download] File already downloaded!! (" + temp_path + name + "." + server_ver + ".zip) Skip downloading..." });
                // Update Version In Cache
                if (File.Exists(update_ini))
                {
                    Property<String, String> jsonContent;
                    using (System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(update_ini))
                    {
                        jsonContent = new Property<string, string>();
                        jsonContent.ReadXml(xmlReader);
                        xmlReader.Close();
                    }

                    // verkey holds "NewVer"; its "CurrVer" twin is seeded with "0.0.0" if absent.
                    // With verkey "FooNewVer", FooCurrVer becomes "0.0.0" only when missing, and
                    // FooNewVer becomes "1.2.0".
                    if (((Dictionary<String, String>)jsonContent).ContainsKey(verkey.Replace("NewVer", "CurrVer")) == false)
                    {
                        jsonContent[verkey.Replace("NewVer", "CurrVer")] = "0.0.0";
                    }
                    jsonContent[verkey] = server_ver;

                    using (System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(update_ini, System.Text.Encoding.UTF8))
                    {
                        xmlWriter.Formatting = System.Xml.Formatting.Indented;
                        jsonContent.WriteXml(xmlWriter);
                        xmlWriter.Close();
                    }
                }

                // On the cached path, completion is raised synchronously inside Download.
                OnDownloadCompletedEvent(this, null);
                return;
            }


            // A request for the same name and version that is still running returns without any
            // event.
            if (list_downloading_key.Contains(name + "-" + server_ver))//이미 다운로드중인 파일임
            {
                return;
            }
            // 이전 버전 다운로드중 종료
            foreach (String list in list_downloading_key.ToList())
            {
                if (list.StartsWith(name + "-"))
                {
                    dict_webreq[list].AbortDownloading();
                    dict_webreq.Remove(list);
                    list_downloading_key.Remove(list);
                }
            }

			try {			
				webReq = new WebRequestHelper(MainContent.ServerURL, "servlet","00servlet");
				Dictionary<String, Object> request = new Dictionary<String, Object>();
				request["NAME"] = Name;
				request["VERSION"] = Version;

                // An empty version returns before the request is registered or sent, and no event
                // is raised.
                if (Version == "") return;

                // The key is registered before Servlet is called, so a later Download for the same
                // version sees it as in progress.
                list_downloading_key.Add(Name + "-" + Version);
                dict_webreq[Name + "-" + Version] = webReq;

				String requstStr = Newtonsoft.Json.JsonConvert.SerializeObject(request);

				webReq.OnRequestFailedEvent += new WebRequestHelper.RequestFailedDelegate(webReq_OnRequestFailedEvent);
				webReq.Servlet(requstStr, "AppManagerBinary", AppManagerBinaryFileFinishWebRequest,false);
			}
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
				OnFailedEvent(this, null);
			}
		}	
		
		/// <summary>
		/// Clears this instance's key from both collections, then raises the failure with null args
		/// even if the cleanup threw.
		/// </summary>
		void webReq_OnRequestFailedEvent(object sender, EventArgs e)
		{
            try
            {
                if (list_downloading_key.Contains(name + "-" + server_ver)) list_downloading_key.Remove(name + "-" + server_ver);
                if (dict_webreq.ContainsKey(name + "-" + server_ver)) dict_webreq.Remove(name + "-" + server_ver);
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { error.Message + Environment.NewLine + error.StackTrace });
            }
			OnFailedEvent(this, null);
		}

		private void AppManagerBinaryFileFinishWebRequest(IAsyncResult result)
		{
			try {
                // The key is removed first, so the same version can be requested again whatever
                // this callback's outcome.
                if (list_downloading_key.Contains(name + "-" + server_ver)) list_downloading_key.Remove(name + "-" + server_ver);
                if (dict_webreq.ContainsKey(name + "-" + server_ver)) dict_webreq.Remove(name + "-" + server_ver);
				//local file path
				String temp_path = "";
				temp_path = Prop.AppRootPath + "Update\\";
					
                WebRequestState req = (WebRequestState)result.AsyncState;
                WebRequest request = req.request;
                String statusCode = "";
                String lengthCode = "";

                using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result))
                {
                    req.response = response;
                    statusCode = response.StatusDescription;
                    // An unknown length is reported as -1 by HttpWebResponse, which turns the
                    // percentage below negative.
                    req.totalBytes = req.response.ContentLength;
                    lengthCode = req.response.ContentLength.ToString();
                    if (statusCode != "")
                        req.respInfoCB(statusCode, lengthCode);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            String tempDownloadPath = Path.GetTempFileName();
                            using (FileStream outFileStream = File.Create(tempDownloadPath))
                            {
                                Int32 dataBytes = 0;
                                Int32 readBytes = 0;
                                Byte[] buffer = new Byte[8 * 1024];

                                try
                                {
                                    //Write Stream
                                    while ((readBytes = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        outFileStream.Write(buffer, 0, readBytes);

                                        dataBytes += readBytes;
                                        req.bytesRead = dataBytes;
                                        // For example, 8192 bytes read of 32768 gives 25.
                                        double PercentComplete = ((Double)req.bytesRead / req.totalBytes) * 100;
                                        TimeSpan span = DateTime.Now - req.transferStart;
                                        // For example, 102400 bytes after 1000 ms gives
                                        // 102400*100/(1000*1024) = 10.
                                        double speed = req.bytesRead * 100f / (span.TotalMilliseconds * 1024d);
                                        req.progCB(req.bytesRead, PercentComplete, speed);
                                    }

                                    // The file is closed before the move, because File.Move needs
                                    // the file free.
                                    outFileStream.Close();
                                    responseStream.Close();
                                    response.Close();

                                    LogMemberAction action = new LogMemberAction();
                                    // The "UPD" action is logged as soon as the body has been
                                    // received, before the file is moved or update.xml is touched.
                                    action.LogAction(MainContent.login_id, name, server_ver, MainContent.AppRegions, "UPD");

                                    if (!Directory.Exists(temp_path))
                                    {
                                        Directory.CreateDirectory(temp_path);
                                    }
                                    String local_dest_file = temp_path + name + "." + server_ver + ".zip";
                                    // The temp file is moved only when the destination zip does
                                    // not exist yet. Otherwise the existing zip is kept, and the
                                    // finally block discards the temp file.
                                    if (local_dest_file != "" && File.Exists(local_dest_file) != true)
                                    {
                                        if (File.Exists(local_dest_file)) File.Delete(local_dest_file);
                                        File.Move(tempDownloadPath, local_dest_file);
                                    }

                                    //Update Version In Cache
                                    String fileLocalCachedUpdateXml = Prop.AppRootPath + "update.xml";
                                    // Completion is raised only when update.xml exists. If it was
                                    // removed during the download, neither event fires.
                                    if (File.Exists(fileLocalCachedUpdateXml))
                                    {
                                        Property<String, String> jsonContent;
                                        using (XmlTextReader xmlReader = new XmlTextReader(fileLocalCachedUpdateXml))
                                        {
                                            jsonContent = new Property<string, string>();
                                            jsonContent.ReadXml(xmlReader);
                                            xmlReader.Close();
                                        }

                                        if (((Dictionary<String, String>)jsonContent).ContainsKey(verkey.Replace("NewVer", "CurrVer")) == false)
                                        {
                                            jsonContent[verkey.Replace("NewVer", "CurrVer")] = "0.0.0";
                                        }
                                        jsonContent[verkey] = server_ver;

                                        using (XmlTextWriter xmlWriter = new XmlTextWriter(fileLocalCachedUpdateXml, System.Text.Encoding.UTF8))
                                        {
                                            xmlWriter.Formatting = System.Xml.Formatting.Indented;
                                            jsonContent.WriteXml(xmlWriter);
                                            xmlWriter.Close();
                                        }

                                        OnDownloadCompletedEvent(this, null);
                                    }
                                }
                                catch (Exception e)
                                {
									// Failures while writing, moving or updating update.xml are
									// reported with the stack trace as the event payload.
									OnFailedEvent(this, new I4EventArgs(Define.Status.WEB_REQ_FAIL, e.StackTrace));
                                    Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
                                }
                                finally
                                {
                                    // After a successful move the temp path no longer exists.
                                    // File.Delete does not throw for a missing file, so this only
                                    // removes leftovers.
                                    try
                                    {
	                                    outFileStream.Close();
	                                    File.Delete(tempDownloadPath);			            
                                    }
                                    catch (Exception e)
                                    {
                                        Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        OnFailedEvent(this, null);
                        response.Close();
                    }
                }

			}catch(Exception e)
			{
                // This catches errors from EndGetResponse too, including WebException for error
                // HTTP statuses, and reports them with null args.
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
				OnFailedEvent(this, null);
			}
		}			
	}
}
