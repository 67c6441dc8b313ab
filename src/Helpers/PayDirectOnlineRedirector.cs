/*
 * Opens the web browser at a registration address read from application settings, with the data
 * file id, serial number and optional business number as query parameters. RedirectWithMessage
 * also shows an information message box, owned by the given form, after launching the browser.
 */
using System;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class PayDirectOnlineRedirector : IPayDirectOnlineRedirector
    {
        public const string PayDirectRegistrationUrl = "PayDirectRegistrationUrl";
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly IBrowserUtility _browserUtility;

        public PayDirectOnlineRedirector(IBrowserUtility browserUtility, IMessageBoxAlert messageBoxAlert)
        {
            _browserUtility = browserUtility;
            _messageBoxAlert = messageBoxAlert;
        }

        #region IPayDirectOnlineRedirector Members

        public void RedirectOnly(string serialNumber,Guid? dataFileGuid,string abn)
        {
            Redirect(serialNumber, dataFileGuid, abn);
        }

        public void RedirectWithMessage(string serialNumber, Guid? dataFileGuid, string abn, Form parentForm)
        {
            // The browser is launched first, and only then is the final-steps message shown over
            // parentForm.
            Redirect(serialNumber, dataFileGuid, abn);
             _messageBoxAlert.Show(MessageBoxAlertType.Information,
                                  Languages.PayDirectOnline_Registration_FinalStepsText,
                                  Languages.PayDirectOnline_Registration_FinalStepsTitle,
                                  MessageBoxAlertButtons.Ok,
                                  null,
                                  Languages.MessageBoxAlert_Close,
                                  null,
                                  parentForm);
        }

        private void Redirect(string serialNumber, Guid? dataFileGuid, string abn)
        {
            // If the key is missing from configuration this is null, and string.Format then writes
            // it as empty text.
            string url = ConfigurationManager.AppSettings[PayDirectRegistrationUrl];
            StringBuilder uri = new StringBuilder();
            // Produces "{url}?cdf={guid}&sn={serial}". A null dataFileGuid or serial number is
            // written as empty text, for example "?cdf=&sn=".
            uri.Append(string.Format("{0}?cdf={1}&sn={2}", url,dataFileGuid, serialNumber));
            // A null, empty or whitespace-only abn leaves out the abn parameter entirely.
            if (abn != null && !string.IsNullOrEmpty(abn.Trim()))
            {
                // Removes all whitespace inside the value, so "12 345 678 901" is sent as
                // "12345678901".
                uri.Append(string.Format("&abn={0}", Regex.Replace(abn,@"\s+","")));
            }
            _browserUtility.LaunchWebBrowser(uri.ToString());
        }
        #endregion
    }
}
