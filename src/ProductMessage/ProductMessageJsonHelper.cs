/*
 * Builds the address and JSON body for a message-server call. The request type chosen at
 * construction picks the endpoint. The body carries product, file and user details from the
 * parameter provider and, for a seen report, the message id and ignore flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class ProductMessageJsonHelper : IProductMessageRequestHelper
    {
        private readonly string _baseEndPoint;
        private readonly IProductMessageParameterProvider _provider;
        private readonly ProductMessageRequest.RequestType _method;

        public ProductMessageJsonHelper(string baseEndpointAddress, IProductMessageParameterProvider provider, ProductMessageRequest.RequestType method)
        {
            _baseEndPoint = baseEndpointAddress;
            _provider = provider;
            _method = method;
        }

        public Uri Construct()
        {
            // Get maps to "list" and Seen maps to "seen", which covers both RequestType values.
            Dictionary<ProductMessageRequest.RequestType, string> methods = new Dictionary<ProductMessageRequest.RequestType, string>();
            methods[ProductMessageRequest.RequestType.Get] = "list";
            methods[ProductMessageRequest.RequestType.Seen] = "seen";

            // A trailing "/" is added when missing, so a base with or without one gives
            // base/ARL/list for Get.
            var baseEndPoint = _baseEndPoint.EndsWith("/") ? _baseEndPoint : String.Format("{0}/", _baseEndPoint);
            return new Uri(String.Format("{0}{1}/{2}", baseEndPoint, "ARL", methods[_method]));
        }

        public string GetParameter()
        {
            return SerializeDataAsJson();
        }

        /// <summary>
        /// Used for Seen reports, where the message's ContentId becomes the message id.
        /// </summary>
        public string GetParameter(IProductMessage message, bool ignore)
        {
            return SerializeDataAsJson(message, ignore);
        }

        private string SerializeDataAsJson(IProductMessage message = null, bool ignore = false)
        {
            var region = _provider.Region.ToString();
            var productCode = (int)_provider.ProductCode;
            var version = _provider.ProductVersion.ToString();
            var fileVersion = _provider.FileVersion.ToString();
            var serialNumber = _provider.SerialNumber;
            var datafileId =_provider.CompanyFileId;
            var username = _provider.Username;
            // Without a message, as in a list request, the id is the string form of Guid.Empty and
            // ignore stays false.
            var messageId = message == null ? Guid.Empty.ToString() : message.ContentId;

            // Each installed version is sent as its string form, in one array.
            return JsonConvert.SerializeObject(
                new JsonDataFormat(region, productCode, version, fileVersion, serialNumber, datafileId, username, messageId, ignore,
                    _provider.InstalledVersions.Select(v => v.ToString()).ToArray()));
        }
    }
}
