/*
 * Fetches the latest versions of a set of apps from the "AppManagerInfoMulti" servlet in one
 * blocking call and returns them as a name-to-version map. CheckAndDownload posts a
 * gzip-compressed JSON request with Basic credentials and a configurable timeout. It parses the
 * INFO array into MainContent.manager_update_ver and manager_update_info, clearing
 * manager_update_info first. It also assembles the update notes of the AppManager and TCore
 * entries named in update.xml into UpdateInfo.txt. Any failure, or a non-200 status, yields an
 * empty map; a WebException can also raise a tray alert.
 */
using CefSharp;
using forall;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using I4Framework;
using I4Framework.Collections;
using static I4Framework.Define;
using I4Framework.Serializable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using System.IO.Packaging;

namespace APPManager.Download
{
	class AppManagerInfoSync
	{
		private string name = "";
		public string version = "";

		public Dictionary<string, string> CheckAndDownload(string Name)
		{
			Func.SystemLogger(LogStatus.STEP, this, "[CheckAndDownload] start");

			name = Name;
			try
			{
				Func.SystemLogger(LogStatus.STEP, this, "memory usage = " + Common.GetMemoryUsage().ToString("#,0") + " KB");

				// The servlet name is appended directly to MainContent.ServerURL.
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MainContent.ServerURL + "AppManagerInfoMulti");

				CredentialCache MyCredentialCache = new CredentialCache();
				// The Basic credential is registered for the base server URI, which covers this
				// servlet path beneath it.
				MyCredentialCache.Add(new Uri(MainContent.ServerURL), "Basic", new NetworkCredential("SERVLET_USER", "SERVLET_PASSWORD"));

				request.Credentials = MyCredentialCache;
				request.Method = "POST";
				request.KeepAlive = false;
				// The timeout is in milliseconds and defaults to 5000. A non-numeric setting
				// throws here and falls to the general catch, which returns an empty map.
				request.Timeout = Convert.ToInt32(Func.GetAppCommonProperty("WebRequestHelper_TimeOut2", "5000"));
				// Disabling Expect: 100-continue sends the body at once instead of waiting for an
				// interim reply.
				request.ServicePoint.Expect100Continue = false;
				// NoCacheNoStore makes every check reach the server rather than reuse a cached
				// reply.
				RequestCachePolicy cachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
				request.CachePolicy = cachePolicy;

				// Same REL rule as the asynchronous lookup: "0" for UpdateBeta "2", or for "1"
				// with OnlyRelease "0"; otherwise "1".
				string REL = "1";
				if (MainContent.UpdateBeta == "2")
				{
					REL = "0";
				}
				else if (MainContent.UpdateBeta == "1" && Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0")
				{
					REL = "0";
				}
				else
				{
					REL = "1";
				}
				// Leaving beta mode resets OnlyRelease to "1", so switching back to UpdateBeta "1"
				// sends REL "1" until the setting is changed again.
				if (MainContent.UpdateBeta == "0")
				{
					Func.SetAppCommonProperty("OnlyRelease", "1", false, null);
				}

				Dictionary<string, object> sendData = new Dictionary<string, object>();
				sendData["NAME"] = name;
				sendData["REL"] = REL;
				string reqMessage = JsonConvert.SerializeObject(sendData);

				Dictionary<string, string> rst = new Dictionary<string, string>();

				if (!string.IsNullOrEmpty(reqMessage))
				{
					byte[] encoded_bytes = Encoding.UTF8.GetBytes(reqMessage);

					request.ContentType = "application/x-www-form-urlencoded";

					// The body is sent gzip-compressed and flagged by Content-Encoding, and
					// Accept-Encoding lets the server compress its reply, which is unwrapped
					// below.
					request.Headers.Add("Content-Encoding", "gzip");
					request.Headers.Add("Accept-Encoding", "gzip");

					using (Stream stream = request.GetRequestStream())
					{
						if (stream == null)
						{
							stream.Close();
							Func.SystemLogger(LogStatus.STEP, this, "request.GetRequestStream() is null");
						}
						else
						{
							using (GZipStream gz = new GZipStream(stream, CompressionMode.Compress))
							{
								gz.Write(encoded_bytes, 0, encoded_bytes.Length);
								// Closing the GZipStream writes the final compressed block and
								// footer; without it the server would receive a truncated gzip
								// body.
								gz.Close();
								stream.Close();
							}
						}
					}

					// Blocks until the reply arrives, and a timeout surfaces as a WebException
					// handled below.
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					{
						if (response.StatusCode == HttpStatusCode.OK)
						{
							Func.SystemLogger(LogStatus.STEP, this, "[CheckAndDownload] get response ok");

							using (Stream responseStream = response.GetResponseStream())
							{
								string svrResult = null;
								if (response.ContentEncoding == "gzip")
								{
									GZipStream zipStream = new GZipStream(responseStream, CompressionMode.Decompress);
									StreamReader reader = new StreamReader(zipStream, Encoding.GetEncoding(response.CharacterSet));
									svrResult = reader.ReadToEnd();
									reader.Close();
								}
								else
								{
									StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding(response.CharacterSet));
									svrResult = reader.ReadToEnd();
									reader.Close();
								}
								responseStream.Close();
								response.Close();

								// Unlike the asynchronous lookup, an empty body is passed to the
								// parser. Json.NET returns null for it, so the next check skips
								// processing.
								if (svrResult != null)
								{
									Dictionary<string, JArray> rcv = JsonConvert.DeserializeObject<Dictionary<string, JArray>>(svrResult);

									if (rcv != null)
									{
										string update_file = Prop.AppRootPath + "update.xml";
										string app_manager_id = "";
										string app_tcore_id = "";

										// Without update.xml both ids stay empty, so no notes
										// sections are normally added to UpdateInfo.txt.
										if (File.Exists(update_file))
										{
											Property<string, string> npa = new Property<string, string>();
											XmlTextReader xr3 = new XmlTextReader(update_file);
											// With a null resolver, external DTDs and entities in
											// the file are not fetched.
											xr3.XmlResolver = null;
											npa.ReadXml(xr3);
											xr3.Close();

											app_manager_id = npa["AppManagerKey"];
											app_tcore_id = npa["TCoreKey"];
										}

										// Only the notes map is cleared, so an app the server no
										// longer lists loses its notes but keeps its last entry in
										// manager_update_ver.
										MainContent.manager_update_info.Clear();

										string def_val = "";

										// A reply without INFO, or an entry lacking NAME or VER,
										// throws KeyNotFoundException. The general catch then
										// returns an empty map, discarding entries already added
										// to rst.
										foreach (JObject tickObj in rcv["INFO"])
										{
											Dictionary<string, string> tick = tickObj.Properties().ToDictionary(p => p.Name, p => (string)p.Value);

											string tName = tick["NAME"];
											string tVer = tick["VER"];

											MainContent.manager_update_ver[tName] = tVer;

											if (tick.ContainsKey("UPDINFO"))
											{
												string tInfo = tick["UPDINFO"];
												// Every occurrence of the literal "NULL" is removed,
												// including one inside longer text.
												tInfo = tInfo.Replace("NULL", "");
												MainContent.manager_update_info[tName] = tInfo;

												// Sections follow the server's order. AppManager
												// notes "a" followed by TCore notes "b" produce
												// "[AppManager]", "a", "[TCore]", "b" on separate
												// lines.
												if (tName == app_manager_id)
												{
													if (def_val.Length > 0)
													{
														def_val += Environment.NewLine;
													}
													def_val += "[AppManager]";
													def_val += Environment.NewLine;
													def_val += tInfo;
												}
												else if (tName == app_tcore_id)
												{
													if (def_val.Length > 0)
													{
														def_val += Environment.NewLine;
													}
													def_val += "[TCore]";
													def_val += Environment.NewLine;
													def_val += tInfo;
												}
											}

											// A name repeated in INFO keeps the version of its
											// last occurrence.
											rst[tName] = tVer;
										}

										// The inner try keeps a file-write failure from discarding
										// the parsed result. The file is rewritten on each
										// successful parse, even with empty notes.
										try
										{
											string outFileName = Prop.AppRootPath + "UpdateInfo.txt";
											StreamWriter writer = new StreamWriter(outFileName);
											writer.WriteLine(def_val);
											writer.Close();
										}
										catch (Exception ex)
										{
											Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
										}
									}
								}
							}
						}
						else
						{
							// A non-200 status leaves rst empty, so the caller sees no versions.
							Func.SystemLogger(LogStatus.DEBUG, this, response.ToString());
							response.Close();
						}
					}
				}

				if (request != null)
				{
					request.Abort();
					request = null;
				}

				return rst;
			}
			catch (WebException ex)
			{
				Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
				// A tray alert appears only when SystemAlertMessage is "1", its default. It uses
				// the localized text, or the exception message when that resource is empty.
				if (Func.GetAppCommonProperty("SystemAlertMessage", "1").ToString() == "1")
				{
					string msg = Func.GetResource("APPM.k944", "").ToString();
					if (msg == "")
					{
						msg = ex.Message;
					}
					// The tray title is the application name followed by the culture-specific
					// postfix.
					MainContent.self.ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), msg);
				}

				Dictionary<string, string> rst = new Dictionary<string, string>();
				return rst;
			}
			catch (Exception ex)
			{
				Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
				Dictionary<string, string> rst = new Dictionary<string, string>();
				return rst;
			}
		}
	}
}
