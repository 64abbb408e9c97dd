/*
 * Gives WebRequestState typed HTTP request and response storage. The setters cast, so assigning a
 * non-HTTP request or response throws InvalidCastException, while null passes through.
 */
using APPManager.Download;
using System.Net;

namespace APPManager
{
    public class HttpWebRequestState : WebRequestState
    {
        HttpWebRequest _request;
        HttpWebResponse _response;

        public override WebRequest request
        {
            get
            {
                return _request;
            }

            set
            {
                _request = (HttpWebRequest)value;
            }
        }

        public override WebResponse response
        {
            get
            {
                return _response;
            }

            set
            {
                _response = (HttpWebResponse)value;
            }
        }

        public HttpWebRequestState(int buffSize) : base(buffSize)
        {
        }
    }
}
