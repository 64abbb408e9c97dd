// The state of one web request, handed through BeginGetResponse as its AsyncState: the request,
// its response, the byte counts and the callbacks for response info, progress and completion.
// Written for the build from its callers (WebRequestHelper, HttpWebRequestState and Download/*).
using System;
using System.IO;
using System.Net;

namespace APPManager.Download
{
    public class WebRequestState
    {
        public delegate void ResponseInfoDelegate(string statusDescr, string contentLength);
        public delegate void ProgressDelegate(int totalBytes, double pctComplete, double transferRate);
        public delegate void DoneDelegate();

        /// <summary>Buffer for reading the response, of the size the creator asked for.</summary>
        public byte[] bufferRead;
        public int bytesRead;
        public long totalBytes;
        public DateTime transferStart;
        public Uri fileURI;
        public Stream streamResponse;

        public ResponseInfoDelegate respInfoCB;
        public ProgressDelegate progCB;
        public DoneDelegate doneCB;

        public virtual WebRequest request { get; set; }
        public virtual WebResponse response { get; set; }

        public WebRequestState(int buffSize)
        {
            bufferRead = new byte[buffSize];
            bytesRead = 0;
            totalBytes = 0;
            transferStart = DateTime.Now;
        }
    }
}
