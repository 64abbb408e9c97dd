/*
 * Fetches one image from the server's AppScreen servlet and stores the result in ImageMemStream.
 * Download builds a JSON body with ID, RV and an optional NAME and passes it to WebRequestHelper
 * with AppScreenFinishWebRequest as the callback. The callback copies the response body,
 * re-encodes the image as PNG or JPEG, and raises OnCompletedEvent, or OnFailedEvent when the
 * request fails. Both events are invoked without a null check, so handlers are attached before
 * Download is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using static I4Framework.Define;
using System.IO;
using System.Net;


using I4Framework;

namespace APPManager.Download
{
    class AppScreen
    {
        //图片字节流
        public System.IO.MemoryStream ImageMemStream;

        public delegate void DownloadCompletedDelegate(object sender, EventArgs e);
        public event DownloadCompletedDelegate OnCompletedEvent;

        public delegate void DownloadFailedDelegate(object sender, EventArgs e);
        public event DownloadFailedDelegate OnFailedEvent;

        public string AppId = "";

        public int index ;

        public string name = "";
        public string imageFileName = "";

        /// <summary>
        /// AppId and fileName are kept on the instance, where handlers that receive this object as
        /// sender can read them.
        /// </summary>
        public void Download(string AppId, bool isReview, string fileName = "")
        {
            this.AppId = AppId;
            this.imageFileName = fileName;
            try
            {
                WebRequestHelper WR = new WebRequestHelper(MainContent.ServerURL,"servlet","00servlet");


                Dictionary<string, Object> data = new Dictionary<string, Object>();
                data["ID"] = AppId;
                data["RV"] = isReview;

                // An empty fileName leaves NAME out of the body; ID "A1" with isReview false
                // serializes to {"ID":"A1","RV":false}.
                if (fileName != "")
                {
                    data["NAME"] = fileName;
                }

                string jsonData = JsonConvert.SerializeObject(data);

                // The response is processed later in AppScreenFinishWebRequest, which is passed
                // here as the callback.
                WR.Servlet(jsonData, "AppScreen", AppScreenFinishWebRequest, false);

            }
            catch (Exception e)
            {
                // Failures while building or sending the request reach handlers as an I4EventArgs
                // that holds the exception.
                Func.SystemLogger(LogStatus.Error, this, e.StackTrace);
                OnFailedEvent(this, new I4EventArgs(Status.Error, e));
            }



        }

        private void AppScreenFinishWebRequest(IAsyncResult result)
        {
            // AsyncState carries the WebRequestState, whose request is needed to finish the call.
            WebRequestState RS = (WebRequestState)result.AsyncState;

            WebRequest request = RS.request;

            // EndGetResponse throws WebException for error statuses; that is caught here and
            // raises OnFailedEvent. The else branch therefore sees only other non-OK codes.
            HttpWebResponse webResponse;
            try
            {
                webResponse = (HttpWebResponse)request.EndGetResponse(result);
            }
            catch (Exception e)
            {
                Func.SystemLogger(LogStatus.Error, this, e.StackTrace);
                OnFailedEvent(this, new I4EventArgs(Status.Error, e));
                return;
            }
            using (HttpWebResponse response = webResponse)
            {

                try
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            // The whole body is buffered in memory in 4096-byte reads until Read
                            // returns 0, so the decoder gets a complete stream.
                            MemoryStream ms = new MemoryStream();

                            int readbytes = 0;
                            byte[] buffer = new byte[4096];

                            readbytes = stream.Read(buffer, 0, buffer.Length);
                            while (readbytes > 0)
                            {
                                ms.Write(buffer, 0, readbytes);
                                readbytes = stream.Read(buffer, 0, buffer.Length);
                            }
                            stream.Close();
                            response.Close();

                            // An empty body raises neither event.
                            if (ms.Length > 0)
                            {
                                // The image is decoded and saved again: as PNG when Content-Type
                                // contains image/png, compared case-insensitively, and as JPEG
                                // otherwise.
                                System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                                ImageMemStream = new System.IO.MemoryStream();
                                if (response.ContentType.ToLower().Contains("image/png"))
                                {
                                    img.Save(ImageMemStream, System.Drawing.Imaging.ImageFormat.Png);
                                }
                                else
                                {
                                    img.Save(ImageMemStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                }
                                // The event args are null; handlers read ImageMemStream, whose
                                // position is at its end after Save.
                                OnCompletedEvent(this, null);
                            }
                        }
                    }
                    else
                    {
                        // Non-OK statuses that did not throw are reported with the response's
                        // text.
                        Func.SystemLogger(LogStatus.Error, this, response.ToString());
                        OnFailedEvent(this, new I4EventArgs(Status.Error, response.ToString()));
                        response.Close();
                    }

                }
                catch (Exception e)
                {

                    // Exceptions after the response arrives, such as an image that cannot be
                    // decoded, are only logged; neither event is raised.
                    Func.SystemLogger(LogStatus.Error, this, e.StackTrace);
                }
            }
        }

    }
}
