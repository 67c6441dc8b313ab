using System;
using System.Net;

namespace VALNEVIK.Huxley.Utilities.Http
{
    /// <summary>Requests to one web address.</summary>
    public class HttpClient
    {
        private readonly Uri _uri;

        public HttpClient(Uri uri)
        {
            _uri = uri;
        }

        /// <summary>Whether the address answers a GET with success within the timeout (milliseconds).</summary>
        public bool TestGetRequest(int timeout)
        {
            var request = WebRequest.Create(_uri);
            request.Method = "GET";
            request.Timeout = timeout;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return (int)response.StatusCode < 400;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
