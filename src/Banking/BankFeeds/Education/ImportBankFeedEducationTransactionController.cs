/*
 * Backs the form where a user picks an account and a CSV file and starts an education bank feed
 * import. Import clears ImportMessage and opens the ImportBankFeedEducation dialog with the
 * account and path. When the dialog returns, it shows the dialog's result message.
 * ValidateBankAccount loads the full account through the account service and returns a
 * region-specific language message when its banking details are incomplete, or an empty string
 * when there is nothing to report. ImportMessage raises property-changed on every set so bound
 * views refresh.
 */
using System.IO;
using System.Windows.Forms;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education
{
    public class ImportBankFeedEducationTransactionController : BaseController
    {
        private UIAccountLookup _account;

        /// <summary>
        /// Windows Forms file dialog filter in "display text|pattern" form, so only .csv files are
        /// offered.
        /// </summary>
        public const string FilterFileDialogTypeConst = "Text files|*.csv";

        public UIAccountLookup Account
        {
            get => _account;
            set => _account = value;
        }

        public string FilePath { get; set; }

        private string _importMessage;
        public string ImportMessage
        {
            get => _importMessage;
            private set
            {
                _importMessage = value;
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => ImportMessage));
            }
        }

        public void Import()
        {
            // Clearing first raises a change, so a message from an earlier import is not shown
            // while the new one runs.
            ImportMessage = string.Empty;
            // Account and FilePath are passed as the values ImportBankFeedProgressController reads
            // as its parameters 0 and 1.
            var result = (ImportBankFeedResult)Presenter
                .ShowUIViewDialog(UIViewType.ImportBankFeedEducation, new EntityInfo(null, null, Account, FilePath));

            // A null result, such as a dialog closed without a result, leaves the message empty.
            ImportMessage = result != null ? result.Message : "";
        }

        public string FilterFileDialogType => FilterFileDialogTypeConst;

        public IUIImportBankFeedEducationTransaction DataSource { get; set; }
        
        public void InitBankTransaction(FormProperties formProperties)
        {
            // Sets an OK result and a close button, and enables the custom button; the "&" makes
            // "I" its Alt mnemonic.
            formProperties.DialogResult = DialogResult.OK;
            formProperties.FormButtonsState = FormButtonsStates.CloseButton;
            formProperties.ButtonEnabledCustom1 = true;
            formProperties.ButtonTextClose = "Close";
            formProperties.ButtonTextCustom1 = "&Import more data";
        }

        /// <summary>
        /// File.Exists returns false for null, empty or unreadable paths as well as missing files.
        /// </summary>
        public bool ValidateFilePath(string filepath)
        {
            return File.Exists(filepath);
        }

        /// <summary>
        /// Returns an empty string when no account is picked, when the service finds no account, or
        /// when the details pass. For example, in the NZ region with an empty account name it
        /// returns the NZ message. Any region other than NZ gets the Australasia text.
        /// </summary>
        public string ValidateBankAccount()
        {
            if (Account == null)
            {
                return string.Empty;
            }

            var account = AccountService.GetItemById(Account.Id);
            if (account != null)
            {
                var uiAccountBankDetail = new UIAccount(account).BankingDetails;
                if (!ValidateAUBankDetails(uiAccountBankDetail))
                {
                    switch (ComplianceRegion)
                    {
                        case ComplianceRegion.Australasia:
                            return Languages.ImportBankFeed_ValidateBankAccountDetails;
                        case ComplianceRegion.NZ:
                            return Languages.ImportBankFeed_ValidateBankAccountDetails_NZ;
                        default:
                            return Languages.ImportBankFeed_ValidateBankAccountDetails;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// When CreateBankFile is true, the ABA account number must be set, and AccountNumber is
        /// ignored. For example, CreateBankFile true with an empty ABAAccountNumber fails even if
        /// AccountNumber is filled. BankNumber is required only in the Australasia region.
        /// </summary>
        private bool ValidateAUBankDetails(UIAccountBankDetail uiAccountBankDetail)
        {
            if (string.IsNullOrEmpty(uiAccountBankDetail.Bank.AccountName) ||
                (uiAccountBankDetail.CreateBankFile ? string.IsNullOrEmpty(uiAccountBankDetail.Bank.ABAAccountNumber) :
                string.IsNullOrEmpty(uiAccountBankDetail.Bank.AccountNumber)) ||
                (ComplianceRegion == ComplianceRegion.Australasia && string.IsNullOrEmpty(uiAccountBankDetail.Bank.BankNumber)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each access creates a new service through the context.
        /// </summary>
        public IAccountService AccountService => ((IServiceCreator)Context).CreateService<IAccountService>(false);
    }
}
