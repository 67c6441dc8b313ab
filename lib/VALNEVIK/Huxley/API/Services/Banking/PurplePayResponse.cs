using System.Net;

namespace VALNEVIK.Huxley.API.Services.Banking
{
    /// <summary>The online payments service's answer to a payment sent to it: where to continue in the browser, and with what.</summary>
    public class PurplePayResponse
    {
        public PurplePayResponse(HttpStatusCode statusCode, string url, string accessToken, string companyId, string region, string companyName)
        {
            StatusCode = statusCode;
            Url = url;
            AccessToken = accessToken;
            CompanyId = companyId;
            Region = region;
            CompanyName = companyName;
        }

        public HttpStatusCode StatusCode { get; }
        public string Url { get; }
        public string AccessToken { get; }
        public string CompanyId { get; }
        public string Region { get; }
        public string CompanyName { get; }
    }
}
