/*
 * Posts a UTF-8 body, gzip-compressed by default, to a servlet under a base URL with Basic
 * credentials, and hands the asynchronous response back. InitWebRequestHelper sets the
 * process-wide connection limit and the static timeout. Each instance keeps its latest request,
 * state and callback in fields that later calls overwrite, so AbortDownloading reaches only the
 * most recent request. One Servlet overload routes the reply through FinishWebRequest to a stored
 * ResponseDelegate; the other passes the caller's AsyncCallback straight to BeginGetResponse.
 * Failures are logged and raised through OnRequestFailedEvent.
 */
using APPManager.Download;
using I4Framework;
using static I4Framework.Define;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Cache;
using System.Text;

namespace APPManager
{
    class WebRequestHelper
    {
        /// <summary>
        /// Buffer size given to each HttpWebRequestState.
        /// </summary>
        private const int BUFFER_SIZE = 8192;

        /// <summary>
        /// WebRequest通用支援型別Delegate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void RequestFailedDelegate(object sender, EventArgs e);
        /// <summary>
        /// WebRequest通用支援型別Event
        /// </summary>
        public event RequestFailedDelegate OnRequestFailedEvent;


        /// <summary>
        /// WebRequest回應型別Delegate
        /// </summary>
        /// <param name="r"></param>
        public delegate void ResponseDelegate(HttpWebResponse r);
        /// <summary>
        /// WebRequest回應型別Event
        /// </summary>
        public event ResponseDelegate OnResponseEvent;


        /// <summary>
        /// The base URL is also the URI the Basic credential is registered for.
        /// </summary>
        string urlString;
        string uname;
        string upassword;

        /// <summary>
        /// Milliseconds, shared by all instances; 0 until InitWebRequestHelper runs.
        /// Convert.ToInt32 there throws FormatException if the configured value is not numeric.
        /// </summary>
        public static int timeOut;



        #region INITIAL
        /// <summary>
        /// 設定共用Web參數：最大WebRequest數(Connection Limit) = WebRequestHelper_ConnectionLimit,WebConnectionTimeout(ms) = WebRequestHelper_TimeOut
        /// </summary>
        public static void InitWebRequestHelper()
        {
            //設定最大WebRequest數
            ServicePointManager.DefaultConnectionLimit = Convert.ToInt32(Func.GetAppCommonProperty("WebRequestHelper_ConnectionLimit", "100"));

            //取得Web Connection Timeout時間
            timeOut = Convert.ToInt32(Func.GetAppCommonProperty("WebRequestHelper_TimeOut", "30000"));

            //註冊I4全域訊息處理
            Func.RegisterMessage(null, "CancelDownloadingApp");
        }
        #endregion

        /// <summary>
        /// Only used to suffix the progress message group in Progress.
        /// </summary>
        public string appid = "";

        #region WebRequesHelper：建構函式
        /// <summary>
        /// 本次建構子設定Web認證所需要的資訊
        /// </summary>
        /// <param name="url">http://webserver.example/xxxxxx/</param>
        /// <param name="name">Username</param>
        /// <param name="password">Password</param>
        public WebRequestHelper(string url, string name, string password)
        {
            // Servlet appends the servlet name to url by plain string concatenation, so url must
            // already end with the separator the server path needs.
            this.urlString = url;
            this.uname = name;
            this.upassword = password;
        }
        #endregion





        #region Servlet
        /// <summary>
        /// 非同步通訊，以Post送出
        /// </summary>
        /// <param name="postdata">Post至遠端主機的字串</param>
        public void Servlet(string postdata,string servlet,ResponseDelegate responseCallBack,bool IsUseGZip=true)
        {
            // Stored before the try so FinishWebRequest can find it. A second call on the same
            // instance replaces the callback of any request still waiting.
            CallBack = responseCallBack;
            try
            {
                // Logs process memory in KB with group separators; for example, 123456 is written
                // as 123,456 KB.
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "memory usage = " + Common.GetMemoryUsage().ToString("#,0") +" KB"});

                request = (HttpWebRequest)HttpWebRequest.Create(urlString + servlet);
                reqState = new HttpWebRequestState(BUFFER_SIZE);
                reqState.request = request;



                CredentialCache m_credCache = new CredentialCache();
                // The credential is registered for the base URL. CredentialCache matches by URI
                // prefix, so it also covers the longer servlet URL. Only the Basic scheme is
                // offered.
                m_credCache.Add(new Uri(this.urlString), "Basic", new NetworkCredential(this.uname, this.upassword));

                request.Credentials = m_credCache;
                request.Method = "POST";

                //外掛例如DOWNLOADHELPER等在擷取網路連線時，會影響近端之連線資料，導致無法取得完成的資料。
                request.KeepAlive = false;


                request.Timeout = timeOut;


                // The body is sent without waiting for a 100-Continue reply. ServicePoint is
                // shared per host, so this setting also affects other requests to that host.
                request.ServicePoint.Expect100Continue = false;

                // Every call reaches the server, and the reply is kept out of the local cache.
                RequestCachePolicy cachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = cachePolicy;


                if (request != null)
                {
                    // Of these state callbacks, only Progress acts; SetResponseInfo and Done have
                    // empty bodies.
                    reqState.fileURI = new System.Uri(urlString + servlet);
                    reqState.respInfoCB = new WebRequestState.ResponseInfoDelegate(SetResponseInfo);
                    reqState.progCB = new WebRequestState.ProgressDelegate(Progress);
                    reqState.doneCB = new WebRequestState.DoneDelegate(Done);
                    reqState.transferStart = DateTime.Now;
                }

                // Null or empty postdata sends a POST with no body, and the response is still
                // requested.
                if (!string.IsNullOrEmpty(postdata))
                {

                    // 將所要發送資料取出來轉 為 Byte 陣列
                    byte[] byteContent = Encoding.UTF8.GetBytes(postdata);

                    if (IsUseGZip)
                    {
                        // The content type stays form-urlencoded although the body is
                        // gzip-compressed JSON or text; the Content-Encoding header is what marks
                        // the compression.
                        request.ContentType = "application/x-www-form-urlencoded";


                        // Added for gzip data
                        request.Headers.Add("Content-Encoding", "gzip");
                        // AutomaticDecompression is left at its default, so a gzip reply reaches
                        // the callback's stream still compressed.
                        request.Headers.Add("Accept-Encoding", "gzip");

                        // 取得來源串流，並且開啟GZip壓縮功能
                        using (Stream s = request.GetRequestStream())
                        {
                            if (s == null)
                            {
                                s.Close();
                                this.OnRequestFailedEvent(this, new I4EventArgs(Status.FAIL_EACH_OTHER, "request.GetRequestStream() is null"));
                            }
                            else
                            {
                                // Disposing the GZipStream writes the gzip trailer and, since
                                // leaveOpen is not set, also closes s. The body must be complete
                                // before BeginGetResponse runs below.
                                using (GZipStream gZipStream = new GZipStream(s, CompressionMode.Compress))
                                {
                                    // A write failure is only logged, without the message text,
                                    // and execution still reaches BeginGetResponse.
                                    try
                                    {
                                        // 發送封包至遠端
                                        gZipStream.Write(byteContent, 0, byteContent.Length);
                                    }
                                    catch (Exception e)
                                    {
                                        Func.SystemLogger(LogStatus.ERROR, this, new string[] { e.StackTrace });
                                    }

                                    gZipStream.Close();
                                }

                                s.Close();
                            }
                        }
                    }
                    else
                    {
                        request.ContentType = "text/plain";

                        using (Stream s = request.GetRequestStream())
                        {
                            s.Write(byteContent, 0, byteContent.Length);
                            s.Close();
                        }
                    }

                }


                // Returns at once. FinishWebRequest runs later on a thread-pool thread, with
                // reqState as AsyncState.
                request.BeginGetResponse(new AsyncCallback(FinishWebRequest), reqState);
            }
            catch (WebException ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { "WebExceptionStatus= " + ex.Status + " " + ex.Message + Environment.NewLine + ex.StackTrace });
                // If nothing is subscribed to OnRequestFailedEvent, invoking it throws
                // NullReferenceException. The inner catch swallows that and logs the original
                // error again.
                try
                {
                    this.OnRequestFailedEvent(this, new I4EventArgs(Status.FAIL_EACH_OTHER, ex));
                }
                catch (Exception)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
                try
                {
                    this.OnRequestFailedEvent(this, new I4EventArgs(Status.FAIL_EACH_OTHER, e));
                }
                catch (Exception)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
                }
            }
        }


        /// <summary>
        /// 非同步通訊，以Post送出
        /// </summary>
        /// <param name="postdata">Post至遠端主機的字串</param>
        public void Servlet(string postdata, string servlet, AsyncCallback ResponseCallback, bool IsUseGZip = true)
        {
            // Same setup as the overload above, except that the caller's AsyncCallback goes
            // straight to BeginGetResponse. CallBack is not set and FinishWebRequest is skipped,
            // so no status-code message is sent. The callback must call EndGetResponse on the
            // state's request and close the response itself, as
            // LogMemberAction.LogFinishWebRequest does.
            try
            {
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "memory usage = " + Common.GetMemoryUsage().ToString("#,0") + " KB" });

                request = (HttpWebRequest)HttpWebRequest.Create(urlString + servlet);
                reqState = new HttpWebRequestState(BUFFER_SIZE);
                reqState.request = request;



                CredentialCache m_credCache = new CredentialCache();
                m_credCache.Add(new Uri(this.urlString), "Basic", new NetworkCredential(this.uname, this.upassword));

                request.Credentials = m_credCache;
                request.Method = "POST";

                //外掛例如DOWNLOADHELPER等在擷取網路連線時，會影響近端之連線資料，導致無法取得完成的資料。
                request.KeepAlive = false;


                request.Timeout = timeOut;


                request.ServicePoint.Expect100Continue = false;

                RequestCachePolicy cachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = cachePolicy;


                if (request != null)
                {
                    reqState.fileURI = new System.Uri(urlString + servlet);
                    reqState.respInfoCB = new WebRequestState.ResponseInfoDelegate(SetResponseInfo);
                    reqState.progCB = new WebRequestState.ProgressDelegate(Progress);
                    reqState.doneCB = new WebRequestState.DoneDelegate(Done);
                    reqState.transferStart = DateTime.Now;
                }

                if (!string.IsNullOrEmpty(postdata))
                {

                    // 將所要發送資料取出來轉 為 Byte 陣列
                    byte[] byteContent = Encoding.UTF8.GetBytes(postdata);

                    if (IsUseGZip)
                    {
                        request.ContentType = "application/x-www-form-urlencoded";


                        // Added for gzip data
                        request.Headers.Add("Content-Encoding", "gzip");
                        request.Headers.Add("Accept-Encoding", "gzip");

                        // 取得來源串流，並且開啟GZip壓縮功能
                        using (Stream s = request.GetRequestStream())
                        {
                            if (s == null)
                            {
                                s.Close();
                                this.OnRequestFailedEvent(this, new I4EventArgs(Status.FAIL_EACH_OTHER, "request.GetRequestStream() is null"));
                            }
                            else
                            {
                                using (GZipStream gZipStream = new GZipStream(s, CompressionMode.Compress))
                                {
                                    try
                                    {
                                        // 發送封包至遠端
                                        gZipStream.Write(byteContent, 0, byteContent.Length);
                                    }
                                    catch (Exception e)
                                    {
                                        Func.SystemLogger(LogStatus.ERROR, this, new string[] { e.StackTrace });
                                    }

                                    gZipStream.Close();
                                }

                                s.Close();
                            }
                        }
                    }
                    else
                    {
                        request.ContentType = "text/plain";

                        using (Stream s = request.GetRequestStream())
                        {
                            s.Write(byteContent, 0, byteContent.Length);
                            s.Close();
                        }
                    }

                }


                // AsyncState is the HttpWebRequestState, so the callback can cast it to
                // WebRequestState to reach the request.
                request.BeginGetResponse(ResponseCallback, reqState);
            }
            catch (WebException ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { "WebExceptionStatus= " + ex.Status + " " + ex.Message + Environment.NewLine + ex.StackTrace });
                try
                {
                    this.OnRequestFailedEvent(this, new I4EventArgs(Status.FAIL_EACH_OTHER, ex));
                }
                catch (Exception)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
                try
                {
                    this.OnRequestFailedEvent(this, new I4EventArgs(Status.FAIL_EACH_OTHER, e));
                }
                catch (Exception)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
                }
            }
        }

        #endregion




        /// <summary>
        /// Completion handler for the ResponseDelegate overload only.
        /// </summary>
        void FinishWebRequest(IAsyncResult result)
        {
            WebRequestState myRequestState = (WebRequestState)result.AsyncState;

            WebRequest req = myRequestState.request;


            try
            {
                // EndGetResponse throws WebException for connection failures, aborts and error
                // status codes such as 404 or 500, so CallBack receives only successful responses.
                // The using block disposes the response once CallBack returns, so the callback
                // must finish reading it synchronously.
                using (HttpWebResponse response = (HttpWebResponse)req.EndGetResponse(result))
                {
                    // The status code is broadcast under WebResponseStatusCode before CallBack
                    // runs.
                    Func.SendMessage(this, MessageType.Send, response.StatusCode, "WebResponseStatusCode");

                    CallBack.Invoke(response);
                }
            }
            catch (WebException ex)
            {
                // Only WebException is handled here.
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { "WebExceptionStatus= " + ex.Status + " " + ex.Message + Environment.NewLine + ex.StackTrace });
                try
                {
                    this.OnRequestFailedEvent(this, new I4EventArgs(Status.FAIL_EACH_OTHER, ex));
                }
                catch (Exception)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                }
            }
        }




        #region Request&Response

        /// <summary>
        /// 回應處理的回呼
        /// </summary>
        ResponseDelegate CallBack;
        /// <summary>
        /// 目前的連線請求
        /// </summary>
        HttpWebRequest request;
        /// <summary>
        /// 記錄連線狀態以及連線中資訊
        /// </summary>
        WebRequestState reqState;
        #endregion

        /// <summary>
        /// 回傳資訊回呼
        /// </summary>
        /// <param name="statusDescr"></param>
        /// <param name="contentLength"></param>
        void SetResponseInfo(string statusDescr, string contentLength)
        {
        }

        /// <summary>
        /// 設定下載進度資訊
        /// </summary>
        /// <param name="totalBytes"></param>
        /// <param name="pctComplete"></param>
        /// <param name="transferRate"></param>
        void Progress(int totalBytes, double pctComplete, double transferRate)
        {
            // The group name is the fixed prefix plus appid; for example, appid "abc" gives
            // UpdateDownloadProgressBarValueabc, and an empty appid gives the bare prefix.
            Func.SendMessage(this, MessageType.Send, pctComplete, "UpdateDownloadProgressBarValue" + this.appid);
        }


        /// <summary>
        /// 下載完成時呼叫
        /// </summary>
        void Done()
        {
        }


        /// <summary>
        /// 本常式實作abort下載、上傳
        /// </summary>
        public void AbortDownloading()
        {
            // Aborts only the request made by the latest Servlet call. A pending BeginGetResponse
            // then completes with a WebException of status RequestCanceled. For the
            // ResponseDelegate overload, FinishWebRequest logs that and raises
            // OnRequestFailedEvent.
            try
            {
                if (this.request != null)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { "[AbortDownloading] abort downloading!!" });
                    this.request.Abort();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        
    }
}
