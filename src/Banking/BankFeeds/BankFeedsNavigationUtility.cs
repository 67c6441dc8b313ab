/*
 * Chooses which bank feeds window to open and shows warning message boxes that can send the user
 * to a web page. GetBankFeedsWindowToLaunch asks the bank feed account service whether feeds are
 * set up and returns the setup view when they are not. ShowMessageBoxToLaunchUrl picks one of
 * three dialog forms depending on which link arguments are non-empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Win32;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public static class BankFeedsNavigationUtility
    {
        public static UIViewType GetBankFeedsWindowToLaunch(IUIContext context)
        {
            var setupSubcriptionService = context.CreateService<IBankFeedAccountService>(false);

            if (!setupSubcriptionService.IsBankFeedsSetup())
            {
                return UIViewType.BankFeedsSetup;
            }

            return UIViewType.BankFeeds;
        }

        public static void ShowMessageBoxToLaunchUrl(IMessageBoxAlert messageBoxAlert,
            string message,
            string caption,string url, string hyperlink = null)
        {
            // A non-empty hyperlink takes precedence over url; the dialog receives
            // Languages.MessageBoxAlert_Close and a single action that opens hyperlink in the web
            // browser.
            if (!string.IsNullOrEmpty(hyperlink))
            {
                messageBoxAlert.Show(MessageBoxAlertType.Warning, message, caption, MessageBoxAlertButtons.Ok, (string)null,
                    Languages.MessageBoxAlert_Close, (string)null, (Form)null, new List<Action>
                    {
                        () =>
                        {
                            Win32Wrapper.LaunchWebBrowser(hyperlink);
                        }
                    });
            }
            else if (!string.IsNullOrEmpty(url))
            {
                var resultYesNo = messageBoxAlert.Show(MessageBoxAlertType.Warning, message, caption,
                                                              MessageBoxAlertButtons.YesNo);
                // The browser opens only when the user answers Yes; any other result does nothing
                // further.
                if (resultYesNo == DialogResult.Yes)
                {
                    Win32Wrapper.LaunchWebBrowser(url);
                }
            }
            else
            {
                messageBoxAlert.Show(MessageBoxAlertType.Warning, message, caption, MessageBoxAlertButtons.Ok);
            }
            
        }
    }

}
