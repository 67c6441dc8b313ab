/*
 * Verifies a bank account by sending a user-entered verification code and a licence token to the
 * superannuation container service. The data record holds the code, and AuthenticationToken reads
 * the token from entity parameter 0. VerifyCode combines the two into a request, shows the
 * outcome, and maps service faults to a return value. The message box comes in through the
 * internal constructor; the public one creates a default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive
{
    using System;
    using System.Drawing;
    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.ApplicationServices.Container;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.MSuper;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.UI.Utilities;

    public class VerifyBankAccountController : BaseControllerBusinessObject<IUIVerifyBankAccountCode, UIVerifyBankAccountCode>
    {
        private readonly IMessageBoxAlert _messageBoxAlert;

        public VerifyBankAccountController()
            : this(new MessageBoxAlert())
        {
        }

        internal VerifyBankAccountController(IMessageBoxAlert messageBoxAlert)
        {
            this._messageBoxAlert = messageBoxAlert;
        }

        public override IUIVerifyBankAccountCode GetNewItem()
        {
            return ARLiveDynamicType<IUIVerifyBankAccountCode>.NewInstance();
        }

        /// <summary>
        /// Returns a fresh dynamic instance, just as GetNewItem does, rather than the current
        /// DataRecord.
        /// </summary>
        public override IUIVerifyBankAccountCode GetDataObject()
        {
            return ARLiveDynamicType<IUIVerifyBankAccountCode>.NewInstance();
        }

        public bool IsProcessingEnabled
        {
            get
            {
                return true;
            }
        }

        public string AuthenticationToken
        {
            get
            {
                // The token must arrive as entity parameter 0; a missing one is raised as a
                // licence-not-found security exception.
                var token = EntInfo.GetParameter<string>(0);

                if (token == null)
                {
                    throw new HuxleySecurityException(ExceptionCodes.SU_LicenceNotFound);
                }

                return token;
            }
        }

        public bool VerifyCode(Func<Exception, bool> onFault)
        {
            // Returns false before any service call when there is no record or the code is empty.
            if (this.DataRecord == null || string.IsNullOrEmpty(this.DataRecord.VerificationCode))
            {
                return false;
            }

            try
            {
                IPaySuperannuationContainerService paySuperannuationContainerService = ((IServiceCreator)Context).CreateService<IPaySuperannuationContainerService>(false);
                IVerifyBankAccount verifyBankAccount = ARLiveDynamicType<IVerifyBankAccount>.NewInstance();
                verifyBankAccount.Token = this.AuthenticationToken;
                verifyBankAccount.Code = DataRecord.VerificationCode;
                verifyBankAccount.Status = new VerifyBankAccountStatus();
                var returnVerifyBankAccount = paySuperannuationContainerService.VerifyBankAccount(verifyBankAccount);
                // Only an exact "Success" status message counts as verified. On success, the
                // register cache is refreshed before the confirmation box with its learn-more link
                // is shown at a fixed screen position. Any other message returns false and shows
                // nothing.
                if (returnVerifyBankAccount.Status.Message == "Success")
                {
                    var location = new Point(425, 70);
                    Context.RefreshCache(SetType.Register);
                    this._messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.VerifyBankAccount_Success, Languages.VerifyBankAccount_Success_Title, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, Languages.VerifyBankAccount_LearnMoreUrl, location.X, location.Y, Constants.VerifyBankAccount_LearnMoreUrl);
                    return true;
                }

                return false;
            }
            catch (HuxleyApplicationException huxleyApplicationException)
            {
                bool result = false;
                // For the maximum-attempts fault, a warning is shown here and true is returned
                // without consulting onFault.
                if (huxleyApplicationException.ExceptionCode == ExceptionCodes.SU_IncorrectVerificationCodeEnteredMaxOut)
                {
                    this._messageBoxAlert.Show(MessageBoxAlertType.Warning, ExceptionCodes.SU_IncorrectVerificationCodeEnteredMaxOut.GetLocalisedText(this.ProductProfile), Languages.VerifyBankAccount_MaxIncorrectCode_Title);
                    return true;
                }

                // A code-not-requested fault yields true, but only if onFault accepts the
                // exception. Every other accepted fault returns false, and a rejected one is
                // rethrown to the caller.
                if (huxleyApplicationException.ExceptionCode == ExceptionCodes.SU_VericationCodeNotRequested)
                {
                    result = true;
                }

                if (onFault(huxleyApplicationException))
                {
                    return result;
                }

                // else throws huxleyApplicationException
                throw;
            }
        }
    }
}
