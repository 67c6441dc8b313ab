/*
 * Opens the registration and learn-more pages in the browser. For registration it also sends a GET
 * to the same page carrying the serial number as a header. The serial number comes from the
 * company file licence service on first use and is cached for later calls.
 */
using System.Net;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Utilities.Helpers;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration
{
    public class CloudRegistrationController : BaseController
    {
        private const string defaultRegistrationPage = "https://registration.example/pages/Default.aspx";
        private const string defaultLearnMorePage = "http://www.google.com";

        private string _serialNumber;

        /// <summary>
        /// The header request is sent after the browser is launched; its response is not read, and
        /// any failure of the request surfaces as an exception from here.
        /// </summary>
        public void LaunchRegistrationWebsite()
        {
            CollabHelper.LaunchWebsite(defaultRegistrationPage);

            var request = WebRequest.Create(defaultRegistrationPage);
            request.Method = "GET";
            request.Headers.Add("serialNumber", SerialNumber);
            request.GetResponse();
        }

        public void LaunchLearnMoreWebsite()
        {            
            CollabHelper.LaunchWebsite(defaultLearnMorePage);
        }

        public string SerialNumber
        {
            get
            {
                // An empty cached value counts as unset, so an empty serial number from the
                // licence is fetched again on each access.
                if (string.IsNullOrEmpty(_serialNumber))
                {
                    var licenceService = Context.CreateService<ILicenceService>(false);   
                    _serialNumber = licenceService.GetCompanyFileLicence().SerialNumber;
                }

                return _serialNumber;
            }
        }
    }
}
