/*
 * Wraps WebRequest.Create, so ProductMessageRequest's internal constructor can take another
 * factory.
 */
using System;
using System.Net;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class WebRequestFactory : IWebRequestFactory
    {
        public WebRequest Create(Uri requestUri)
        {
            return WebRequest.Create(requestUri);
        }
    }
}
