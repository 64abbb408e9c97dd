/*
 * Asks the server's "AppManagerInfo" servlet for the latest version of one named app and reports
 * the outcome through two events. Download builds a JSON body with NAME and REL, and hands it to
 * WebRequestHelper with AppInfoListFinishWebRequest as the callback. That callback reads the
 * response, which may be gzip-compressed. It stores the VER value in the public version field and
 * any UPDINFO in MainContent.manager_update_info under the requested name, then raises
 * OnCompletedEvent. Both events are invoked directly, so a caller must subscribe to both before
 * calling Download.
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
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace APPManager.Download
{
	class AppManagerInfo
	{
		private string name = "";
		public string version = "";

		public event DownloadCompletedDelegate OnCompletedEvent;
		public event DownloadFailedDelegate OnFailedEvent;

		public delegate void DownloadCompletedDelegate(object sender, EventArgs e);
		public delegate void DownloadFailedDelegate(object sender, EventArgs e);

		/// <summary>
		/// Keeps the name in a field so the later callback can key the update notes by it.
		/// </summary>
		public void Download(string Name)
		{
			name = Name;

			try
			{
				// REL becomes "0" when UpdateBeta is "2", or when UpdateBeta is "1" and
				// OnlyRelease is "0"; otherwise it is "1". For example, UpdateBeta "1" with
				// OnlyRelease unset uses the default "1", so REL is "1".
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

				WebRequestHelper wrh = new WebRequestHelper(MainContent.ServerURL, "SERVLET_USER", "SERVLET_PASSWORD");
				Dictionary<string, object> sendData = new Dictionary<string, object>();
				sendData["NAME"] = name;
				sendData["REL"] = REL;
				string reqMessage = JsonConvert.SerializeObject(sendData);
				// Returns once the request is queued, and AppInfoListFinishWebRequest runs when
				// the reply arrives.
				wrh.Servlet(reqMessage, "AppManagerInfo", AppInfoListFinishWebRequest, true);
			}
			catch (Exception ex)
			{
				Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
				// This path passes I4EventArgs carrying DOWNLOAD_FAIL, while the callback's
				// failure paths pass null, so failure handlers must accept a null e.
				OnFailedEvent(this, new I4EventArgs(I4Framework.Define.Status.DOWNLOAD_FAIL, ex.StackTrace));
			}
		}

		private void AppInfoListFinishWebRequest(IAsyncResult result)
		{
			try
			{
				// The helper's AsyncState carries the originating request, which EndGetResponse
				// needs to complete the call.
				WebRequestState State = (WebRequestState)result.AsyncState;
				WebRequest request = State.request;
				using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result))
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (Stream responseStream = response.GetResponseStream())
						{
							string svrResult = null;
							// A gzip reply is unwrapped before decoding, and the text encoding is
							// taken from the response's character set in both branches.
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

							// An empty or missing body skips parsing but still reaches
							// OnCompletedEvent, leaving version unchanged.
							if (svrResult != null && svrResult != "")
							{
								Dictionary<string, JArray> rcv = JsonConvert.DeserializeObject<Dictionary<string, JArray>>(svrResult);
								// The field is overwritten for each INFO entry, so the last entry
								// wins: entries with VER "1.2" then "1.3" leave version at "1.3".
								foreach (JObject tickObj in rcv["INFO"])
								{
									Dictionary<string, string> tick = tickObj.Properties().ToDictionary(p => p.Name, p => (string)p.Value);
									version = tick["VER"];
									if (tick.ContainsKey("UPDINFO"))
									{
										MainContent.manager_update_info[name] = tick["UPDINFO"];
									}
								}
							}
							// Raised after a 200 reply whether or not any INFO entry was read.
							OnCompletedEvent(this, null);
						}
					}
					else
					{
						// A non-200 status is logged and reported as a failure with null event
						// args.
						Func.SystemLogger(LogStatus.DEBUG, this, response.ToString());
						OnFailedEvent(this, null);

						response.Close();
					}
				}
			}
			catch (Exception ex)
			{
				Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
				OnFailedEvent(this, null);
			}
		}
	}
}
