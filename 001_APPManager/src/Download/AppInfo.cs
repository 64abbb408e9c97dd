/*
 * Fetches an app's metadata from the server into public string fields and keeps the FORCE entry of
 * a local AppInfo.xml in step with it. It also reads per-app AppInfo files from disk and checks
 * their signature. Download sends the id, review flag and culture to the "AppInfoList" servlet.
 * webReq_OnResponseEvent reads the body, gunzipping it when needed, parses the "INFO" array into
 * the fields and raises OnCompletedEvent. The static GetAppInfoMap runs under a lock: it loads an
 * XML property map and adds the full executable path. When signing applies, it returns the map
 * only if SIGN matches a hash of path, version and size.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

using I4MCoreAPI;
using I4Framework;
using I4Framework.Serializable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace APPManager.Download
{
	/// <summary>
	/// Description of AppInfo.
	/// Download the App Info.
	/// </summary>
	class AppInfo
	{
		public String appId = "";
		public String appDescription = "";
		public String appOwner = "";
		public String appCompany = "";
		public String appURL = "";
		public String appMail = "";
		public String zipEncodeName = "";
		public String appVersion = "";
		public String appUpdateInfo = "";
		public String appDeveloper = "";
		public String serviceid = "";
		public String statusCode = "";
		/// <summary>
		/// Starts as "0" and keeps that value until a parsed response overwrites it.
		/// </summary>
		public String force_update = "0";
		public String appCate = "";

		public AppInfo()
		{
			
		}
		
		public delegate void DownloadCompletedDelegate(Object sender, EventArgs e);
		public event DownloadCompletedDelegate OnCompletedEvent;
		
		public delegate void DownloadFailedDelegate(Object sender, EventArgs e);
		public event DownloadFailedDelegate OnFailedEvent;
		
		public WebRequestHelper webReq;
		
		public void Download(String AppId, Boolean isReview)
		{
			appId = AppId;
			try {
				webReq = new WebRequestHelper(MainContent.ServerURL, "servlet", "00servlet");
				webReq.appid = appId;

                // The server takes a list of ids under "IDS"; this sends a one-element list.
                List<String> idList = new List<string>();
                idList.Add(AppId);

				Dictionary<String, Object> request = new Dictionary<String, Object>();
                request["IDS"] = idList;
				request["RV"] = isReview;
                // The culture name is turned into underscore form, so "en-US" is sent as "en_US".
                request["LANG"] = Func.GetAppGlobalPermanentData("AppCulture","",false).ToString().Replace('-', '_');
				String requstStr = Newtonsoft.Json.JsonConvert.SerializeObject(request);
				
				// This overload hands the callback the HttpWebResponse itself, whereas AppImage's
				// callback receives the IAsyncResult.
				webReq.Servlet(requstStr, "AppInfoList", webReq_OnResponseEvent, true);
			}
            catch (Exception e)
			{
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
				OnFailedEvent(this, new I4EventArgs(Define.Status.WEB_REQ_FAIL, e.StackTrace));
			}
		}

		/// <summary>
		/// Nothing in this method catches exceptions. A missing key, bad JSON, an unknown charset
		/// or an exception from a listener therefore propagates to whatever invokes this callback.
		/// </summary>
		private void webReq_OnResponseEvent(HttpWebResponse response)
		{
            if (response.StatusCode == HttpStatusCode.OK)
            {
                using (var appInfoStream = response.GetResponseStream())
                {
                    String responseString = null;
                    // Only an exact "gzip" content encoding is decompressed; any other value is
                    // read as-is.
                    if (response.ContentEncoding == "gzip")
                    {
                        var gzStream = new System.IO.Compression.GZipStream(appInfoStream, System.IO.Compression.CompressionMode.Decompress);
                        StreamReader reader = new StreamReader(gzStream, System.Text.Encoding.GetEncoding(response.CharacterSet));

                        responseString = reader.ReadToEnd();
                        reader.Close();

                    }
                    else
                    {
                        StreamReader reader = new StreamReader(appInfoStream, System.Text.Encoding.GetEncoding(response.CharacterSet));
                        
                        responseString = reader.ReadToEnd();
                        reader.Close();
                    }

                    // The whole body is already in responseString, so the response is closed
                    // before parsing.
                    appInfoStream.Close();
                    response.Close();

                    if (responseString != null)
                    {
                        // The reply must be an object whose values are arrays, such as
                        // {"INFO":[{...}]}. A missing "INFO" key throws KeyNotFoundException.
                        Dictionary<string, JArray> json_data = JsonConvert.DeserializeObject<Dictionary<string, JArray>>(responseString);

                        // Each entry overwrites the same fields, so with several entries the last
                        // one wins.
                        foreach (JObject o in json_data["INFO"])
                        {
                            // Each property value is cast to string. Reading a key absent from the
                            // entry below throws, and duplicate property names make ToDictionary
                            // throw.
                            var properties = o.Properties().ToDictionary(p => p.Name, p => (string)p.Value);
                            appDescription = properties["DES"];
                            appOwner = properties["OWN"];
                            appCompany = properties["COM"];
                            appURL = properties["URL"];
                            appMail = properties["MAIL"];
                            appVersion = properties["VER"];
                            appUpdateInfo = properties["UPD"];
                            appDeveloper = properties["RNAME"];
                            serviceid = properties["SID"];
                            force_update = properties["FORCE"];
                            appCate = properties["CATE"];
                            statusCode = properties["COD"];

                            // This relative path resolves against the process's current directory,
                            // not AppRootPath.
                            String appConfigPath = "AppInfo.xml";
                            if(File.Exists(appConfigPath))
                            {
								Property<String, String> jsonContent;
								using (System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(appConfigPath))
								{
									jsonContent = new Property<string,string>();
									jsonContent.ReadXml(xmlReader);
									xmlReader.Close();
								}
                                // The file is rewritten only when FORCE is absent or differs. For
                                // example, a stored "0" and a server value "1" causes a rewrite
                                // with "1"; a stored "1" with server "1" leaves the file
                                // untouched.
                                if (((Dictionary<String, String>)jsonContent).ContainsKey("FORCE") == false)
                                {
                                    jsonContent["FORCE"] = force_update;
                                    using (System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(appConfigPath, System.Text.Encoding.UTF8))
                                    {
                                        xmlWriter.Formatting = System.Xml.Formatting.Indented;
                                        jsonContent.WriteXml(xmlWriter);
                                        xmlWriter.Close();
                                    }
                                }
                                else
                                {
                                    if (((Dictionary<String, String>)jsonContent)["FORCE"] != force_update)
                                    {
                                        jsonContent["FORCE"] = force_update;
                                        using (System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(appConfigPath, System.Text.Encoding.UTF8))
                                        {
                                            xmlWriter.Formatting = System.Xml.Formatting.Indented;
                                            jsonContent.WriteXml(xmlWriter);
                                            xmlWriter.Close();
                                        }
                                    }
                                }
                            }                                

                            // An empty or null ZE falls back to the AppBinaryEncoding property,
                            // whose default is "UTF8".
                            if(String.IsNullOrEmpty(properties["ZE"]))
                            {
                                zipEncodeName = Func.GetAppProperty("AppBinaryEncoding", "UTF8").ToString();
                            }
                            else
                            {
                                zipEncodeName = properties["ZE"];
                            }
                        }
                    }
                    OnCompletedEvent(this, null);
                }
			}else
			{
                // A non-OK status raises the failure event with null args, unlike the I4EventArgs
                // used elsewhere.
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { response.ToString() });
                OnFailedEvent(this, null);
				response.Close();
			}
		}
		
		/// <summary>
		/// The lock object is static, so GetAppInfoMap calls from every caller and thread run one
		/// at a time.
		/// </summary>
		private static Object appinfolock = new Object();
		/// <summary>
		/// Returns null when the file is missing, its XML is malformed, the signed executable is
		/// missing, the signature does not match, or any exception occurs. With NeedSign false, or
		/// UseRunKey not "1", the map is returned without any signature check.
		/// </summary>
		public static Property<String, String> GetAppInfoMap(String AppInfoFileName, Object caller, Boolean NeedSign = true)
		{
			lock(appinfolock)
			{
				try {
					FileInfo appInfoFile = new FileInfo(AppInfoFileName);
					if (appInfoFile.Exists == false)
					{
						return null;
					}
					
                    // The file is parsed completely first, so malformed XML yields null here
                    // instead of partial data from ReadXml.
                    if(IsValidXml(appInfoFile.FullName) == false)
                    {
                        return null;
                    }

                    Property<String, String> jsonContent;
					using (System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(appInfoFile.FullName))
                    {
						jsonContent = new Property<string,string>();
						jsonContent.ReadXml(xmlReader);
                        xmlReader.Close();
                    }

					// For C:\Root\Apps\Foo\AppInfo.xml with APPDIR "bin" and APPEXE "foo.exe",
					// this gives C:\Root\Apps\Foo\bin\foo.exe.
					String FullExeName = appInfoFile.DirectoryName + "\\"  + jsonContent["APPDIR"]  + "\\" + jsonContent["APPEXE"];
					jsonContent["FULLEXENAME"] = FullExeName;

				    if (NeedSign == true && MainContent.UseRunKey == "1")
				    {
                        FileInfo appExeInfo = new FileInfo(FullExeName);

				        if (appExeInfo.Exists == false)
				        {
				            return null;			            
				        }
                                    
				        StringBuilder strB = new StringBuilder();
				        // The signed text is the path relative to AppRootPath, then APPVER, then
				        // the exe's byte length. With AppRootPath C:\Root\, APPVER "1.2.0" and
				        // 40960 bytes, the text is Apps\Foo\bin\foo.exe1.2.040960. Its MD5 is
				        // Base64-encoded and compared with SIGN. Substring throws if the path is
				        // shorter than AppRootPath, and the catch below handles that.
				        strB.Append(FullExeName.Substring(Prop.AppRootPath.Length)).Append(jsonContent["APPVER"]);
				        strB.Append(appExeInfo.Length);
                        
				        var md5 = System.Security.Cryptography.MD5.Create();  
                        var inputbytes = System.Text.Encoding.UTF8.GetBytes(strB.ToString());
				        var hash = System.Convert.ToBase64String(md5.ComputeHash(inputbytes));
                        
				        // When DebugMode.txt exists in AppRootPath, the map is accepted whatever
				        // SIGN holds.
				        if ((jsonContent["SIGN"] == hash) || File.Exists(Prop.AppRootPath + "DebugMode.txt"))
				        {
				            return jsonContent;
				        }else
                        {
                            // On a mismatch the method logs, then falls through to the final
                            // return null.
                            Func.SystemLogger(Define.LogStatus.LOG_I4MGR, caller, new string[] { "[GetAppInfoMap] 1 " + Func.GetResource("APPM.k912", null).ToString(), jsonContent["APPEXE"] + "(" + appInfoFile.DirectoryName + ")" });
                        }
                    }else
                    {
                        return jsonContent;
                    }

                }catch(Exception e)
				{
				    Func.SystemLogger(Define.LogStatus.LOG_I4MGR, caller, new string[] { "[GetAppInfoMap] 2 " + AppInfoFileName });       
					Func.SystemLogger(Define.LogStatus.LOG_ERROR, caller, new string[] { "[GetAppInfoMap] 2 " + e.Message + Environment.NewLine + e.StackTrace });
				}
			}

            return null;
		}

        /// <summary>
        /// Every node is read; any exception while reading counts as invalid XML.
        /// </summary>
        private static bool IsValidXml(String xmlFile)
        {
            using (System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(xmlFile))
            {
                try
                {
                    while (xmlReader.Read()) { }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }
	}
}
