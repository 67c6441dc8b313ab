/*
 * Decides whether a tutorial company file may open, based on its licence. When the remaining time
 * is negative or the transaction limit is exceeded, Check asks the caller's delegate to mark the
 * file read-only, unless the user already chose read-only, and then warns once about the cause. It
 * returns false only if that delegate fails.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;
using MessageBoxAlertType = VALNEVIK.Huxley.UI.Utilities.MessageBoxAlertType;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Application
    {
    public class IsTutorialCompanyFileActivationChecker : ICompanyFileChecker
        {
        public bool IsMatch(IUICompanyFileLicence license)
            {
            return license.IsTutorialFile;
            }

        public bool Check(IUICompanyFileLicence license, Func<bool> markFileReadOnly, IMessageBoxAlert messageBoxAlert)
            {
            // Zero remaining time still counts as not expired.
            bool licenseIsExpired = license.ActualTimeRemaining < TimeSpan.Zero;

            if (licenseIsExpired || license.HasExceededTransactionsLimit)
                {
                if (license.UserSelectedReadOnly == false)
                    {
                    // A false result stops the check before any warning is shown.
                    if (!markFileReadOnly())
                        {
                        return false;
                        }
                    }

                // The combined case is tested first so that both reasons appear together, since
                // each branch below reports only one.
                if (license.HasExceededTransactionsLimit && licenseIsExpired)
                    {
                    messageBoxAlert.Show(MessageBoxAlertType.Warning,
                        Languages.CompanyFileActivationChecker_FileExpired_And_TransactionLimitReached_IsTutorial,
                        Languages.CompanyFileActivationChecker_this_file_is_readonly);
                    return true;
                    }
                if (license.HasExceededTransactionsLimit)
                    {
                    messageBoxAlert.Show(MessageBoxAlertType.Warning,
                        Languages.CompanyFileActivationChecker_TransactionLimitReached_IsTutorial,
                        Languages.CompanyFileActivationChecker_this_file_is_readonly);
                    return true;
                    }
                if (licenseIsExpired)
                    {
                    messageBoxAlert.Show(MessageBoxAlertType.Warning,
                        Languages.CompanyFileActivationChecker_FileExpired_IsTutorial,
                        Languages.CompanyFileActivationChecker_this_file_is_readonly);
                    return true;
                    }
                }
            // Reached when neither condition holds.
            return true;
            }
        }
    }
