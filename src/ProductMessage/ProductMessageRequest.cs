/*
 * Sends message-server calls as JSON POSTs. Get fetches the message list and Seen reports a viewed
 * or ignored message. The public constructor picks the server address from app settings according
 * to a feature toggle and builds the address and body helper. The internal constructor takes the
 * factory, logger and helper directly. Both calls log any exception and return null, so callers
 * see a failure only as null.
 */
using System;
using System.IO;
using System.Net;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.Utilities.WinRegistry;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class ProductMessageRequest : IProductMessageRequest
    {
        private readonly IWebRequestFactory _webRequestFactory;
        private readonly IProductMessageLogger _logger;
        private readonly IProductMessageRequestHelper _uriHelper;
        private readonly IUICompanyFile _companyFile;
        private readonly IUIContext _uiContext;

        public enum RequestType
        {
            Get,
            Seen
        }

        public ProductMessageRequest(IUICompanyFile companyFile, UpdateType updateType, IUIContext context, RequestType requestType = RequestType.Get)
        {
            // Resolves the username first, and GetUsername covers the online-file case.
            var username = GetUsername(context);
            _webRequestFactory = new WebRequestFactory();
            _logger =  new ProductMessageLogger();

            _uiContext = context;
            _companyFile = companyFile;
            // With the announcement feature enabled the current URL setting is read, and otherwise
            // the legacy one.
            var urlKey = context.FeatureIsEnabled(API.Enums.Features.AR_9835_AnnouncementFeatureToggle) ? "InProductMessagingUrl" : "InProductMessagingLegacyUrl";
            _uriHelper = new ProductMessageJsonHelper(
                ConfigurationHelper.GetAppSettingStatic(urlKey, string.Empty),
                new ProductMessageParameterProvider(companyFile, new WinRegistryHelper(), updateType, username),
                requestType);
        }

        // UNIT TEST ONLY IMPLEMENTATION
        internal ProductMessageRequest(IWebRequestFactory webRequestFactory, IProductMessageLogger logger, IProductMessageRequestHelper uriHelper)
        {
            // Leaves _companyFile and _uiContext unset, and Get and Seen do not use them.
            _webRequestFactory = webRequestFactory;
            _logger = logger;
            _uriHelper = uriHelper;
        }

        public ProductMessageServerResponse Get()
        {
            try
            {
                var uri = _uriHelper.Construct();
                // A null address skips the call and gives the same null as a failed fetch.
                if (uri == null) { return null; }

                var json = _uriHelper.GetParameter();
                return ExecuteJsonServiceCall<ProductMessageServerResponse>(uri, json);
            }
            catch (Exception exception)
            {
                _logger.Log(exception);
            }

            return null;
        }

        public SeenResponse Seen(IProductMessage message, bool ignore)
        {
            try
            {
                var uri = _uriHelper.Construct();
                // A null message returns null without contacting the server.
                if (uri == null || message == null) { return null; }

                return ExecuteJsonServiceCall<SeenResponse>(uri, _uriHelper.GetParameter(message, ignore));
            }
            catch (Exception exception)
            {
                _logger.Log(exception);
                return null;
            }
        }

        public string GetUsername(IUIContext context)
        {
            string username = context.CurrentUser.UserName;
            // For an online file with a cloud context, the signed-in online account name replaces
            // the company file user name.
            if (context.Presenter.ActiveCompanyFile.IsOnlineFile && context.CloudContext != null)
            {
                username = context.CloudContext.LoggedInMyUsername;
            }
            return username;
        }

        private T ExecuteJsonServiceCall<T>(Uri uri, string json) where T : class
        {
            if (uri == null) { return null; }

            var webRequest = _webRequestFactory.Create(uri);
            var data = System.Text.Encoding.UTF8.GetBytes(json);
            // Only HTTP requests get redirect following and the JSON Accept header. Other
            // WebRequest kinds are sent without them.
            var httpWebRequest = webRequest as HttpWebRequest;
            if (httpWebRequest != null)
            {
                httpWebRequest.AllowAutoRedirect = true;
                httpWebRequest.Accept = "application/json";
            }
            webRequest.ContentType = "application/json; charset=utf-8";
            webRequest.Method = "POST";
            // ContentLength is the UTF-8 byte count, not the string length, so non-ASCII text is
            // sized correctly.
            webRequest.ContentLength = data.Length;
            using (var requestStream = webRequest.GetRequestStream())
            {
                // The body is written before GetResponse is called, because the request is sent
                // only then.
                requestStream.Write(data, 0, data.Length);
                using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    // HttpWebRequest.GetResponse throws WebException for error statuses, and Get
                    // or Seen catches it. A non-error status other than 200 gives null here.
                    if (httpWebResponse.StatusCode != HttpStatusCode.OK) { return null; }

                    using (var responseStream = httpWebResponse.GetResponseStream())
                    {
                        if (responseStream == null) { return null; }

                        using (var responseReader = new StreamReader(responseStream))
                        {
                            // Json.NET maps the JSON properties onto T by name.
                            return JsonConvert.DeserializeObject<T>(responseReader.ReadToEnd());
                        }
                    }
                }
            }
        }
    }
}
