/*
 * Requests an app's icon from the server and keeps it in memory as a PNG. Download builds a JSON
 * body from the app id and a review flag, subscribes to the helper's failure event and starts the
 * "AppIcon" servlet call with AppImageFinishWebRequest as its callback. That callback decodes the
 * reply body as an image, re-encodes it as PNG into ImageMemStream and then raises
 * OnCompletedEvent. A non-OK status, an exception, or a failure reported by the helper raises
 * OnFailedEvent instead. ImageMemStream is filled before OnCompletedEvent is raised, so listeners
 * can read it from that event onward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Drawing;

using I4MCoreAPI;
using I4Framework;

namespace APPManager.Download
{
	/// <summary>
	/// Description of AppImage.
	/// Download the App Image.
	/// </summary>
	class AppImage
	{
		public MemoryStream ImageMemStream;
		public WebRequestHelper webReq;
		private string AppId = "";

		public AppImage()
		{
		}
		
		public delegate void DownloadCompletedDelegate(object sender, EventArgs e);
		public event DownloadCompletedDelegate OnCompletedEvent;
		
		public delegate void DownloadFailedDelegate(object sender, EventArgs e);
		public event DownloadFailedDelegate OnFailedEvent;
		
		public void Download(String AppId, Boolean isReview)
		{		
			this.AppId = AppId;
			
			try {				
				// A new helper is built on each call, so the failure handler attached below
				// belongs only to this request.
				webReq = new WebRequestHelper(MainContent.ServerURL, "servlet", "00servlet");
				webReq.appid = AppId;
				
				Dictionary<String, Object> request = new Dictionary<String, Object>();
				request["ID"] = AppId;
				// The body serializes to something like {"ID":"<id>","RV":true}.
				request["RV"] = isReview;
				String requstStr = Newtonsoft.Json.JsonConvert.SerializeObject(request);
				
				webReq.OnRequestFailedEvent += new WebRequestHelper.RequestFailedDelegate(webReq_OnRequestFailedEvent);
                webReq.Servlet(requstStr, "AppIcon", AppImageFinishWebRequest, false);
				
			}
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
				OnFailedEvent(this, new I4EventArgs(Define.Status.WEB_REQ_FAIL, e));
            }
		}
		
		/// <summary>
		/// The helper's EventArgs is passed on only as its ToString text. Any exception thrown by a
		/// listener is logged and swallowed here.
		/// </summary>
		void webReq_OnRequestFailedEvent(object sender, EventArgs e)
		{
            try
            {
                OnFailedEvent(this, new I4EventArgs(Define.Status.WEB_REQ_FAIL, e.ToString()));
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { error.Message + Environment.NewLine + error.StackTrace });
            }
		}

		private void AppImageFinishWebRequest(IAsyncResult result)
		{
			try {
                WebRequestState req = (WebRequestState)result.AsyncState;
                WebRequest request = req.request;
                
                // HttpWebRequest normally reports 4xx/5xx statuses by throwing WebException from
                // EndGetResponse, so those statuses reach the catch below and not the else branch.
                using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream iconStream = response.GetResponseStream())
                        {
                            // A body that is not a valid image makes FromStream throw, and that
                            // exception is reported through OnFailedEvent.
                            var image = Image.FromStream(iconStream);
                            ImageMemStream = new MemoryStream();
                            image.Save(ImageMemStream, System.Drawing.Imaging.ImageFormat.Png);
                            OnCompletedEvent(this,null);
                            iconStream.Close();
                            response.Close();
                        }
                    }
                    else
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { response.ToString() });
                        
                        OnFailedEvent(this, new I4EventArgs(Define.Status.WEB_REQ_FAIL, response.ToString()));
                        response.Close();
                    }
                }                
			}
			catch (Exception e)
			{
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
				OnFailedEvent(this, new I4EventArgs(Define.Status.WEB_REQ_FAIL,e));
			}
		}
	}
}
