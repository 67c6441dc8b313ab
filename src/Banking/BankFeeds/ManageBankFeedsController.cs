/*
 * Controller behind the bank feed management view: it loads bank feed accounts from the context's
 * container, splits them into bank and credit card lists, and writes the edited accounts back into
 * the container on save. It also builds the URLs for managing feeds online. UpdateBankFeeds
 * authenticates through OAuth and then starts a BankFeedsUpdater whose four events are re-raised
 * as the controller's own, so views subscribe only to the controller. Cleanup detaches from the
 * updater held in _updater and cancels it.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Container.UIAssemblers;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Assemblers.Banking;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.Utilities.OAuth;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public class ManageBankFeedsController : BaseControllerBusinessObject<IBankFeedAccountService, IBankFeedAccount, UIBankFeedAccount>
    {
        /// <summary>
        /// Set by UpdateBankFeeds after authentication succeeds and kept so Cleanup can unhook
        /// handlers and cancel the update; null until then.
        /// </summary>
        private BankFeedsUpdater _updater;

        /// <summary>
        /// Casts base.Context, so the context must implement IManageBankFeedsContext or this throws
        /// InvalidCastException.
        /// </summary>
        public new IManageBankFeedsContext Context => (IManageBankFeedsContext)base.Context;

        public bool HasBankFeed => DataList != null && DataList.Any();

        protected override IEnumerable<IBankFeedAccount> GetDataObjectList()
        {
            // The context must also implement IUIContainerContext<IManageBankFeedsContainer>; the
            // cast throws otherwise.
            return ((IUIContainerContext<IManageBankFeedsContainer>)Context).GetContainerObject().BankFeedAccounts;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var manageBankFeedAccountsContainer = container as IManageBankFeedsContainer;
            // Containers of any other type get only the base processing.
            if (manageBankFeedAccountsContainer == null)
                return;

            // Validation results are handled, but they do not stop the write-back below: the
            // accounts are copied into the container either way.
            var saveValidationResults = SaveChangesPreValidateObjectsToSave(this.DataList);
            if (saveValidationResults != null)
                this.HandleSaveValidationResults(saveValidationResults);

            // Replaces the container's list with the business objects wrapped by the current rows,
            // in DataList order.
            manageBankFeedAccountsContainer.BankFeedAccounts = this.DataList.Select(a => a.BusinessObject).ToList();
        }

        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            var uiBankFeedAccount = objectToDelete as UIBankFeedAccount;
            // Objects of any other UI type are ignored without error; deletion goes through the
            // context, not a service call.
            if (uiBankFeedAccount == null)
                return;
            Context.DeleteBankFeedAccount(uiBankFeedAccount);
        }

        public string PutCompanyFileOnlineUrl()
        {
            // Any region other than Australia uses the NZ setting.
            return Context.ComplianceRegion != ComplianceRegion.Australia 
                ? BankFeedsSettings.Default.PutCompanyFileOnline_NZ 
                : BankFeedsSettings.Default.PutCompanyFileOnline_AU;
        }

        public string ManageBankFeedsUrlForOnline(string action)
        {
            // A URL is built only when the licence has a non-blank serial number and a data file
            // GUID, otherwise empty. For example, region Australia and action "add" give
            // "{base}#/Australia/{guid}/bankFeeds?action=add".
            if (!(string.IsNullOrWhiteSpace(Context.CompanyLicence.SerialNumber) || !Context.CompanyLicence.DataFileGuid.HasValue)) 
            {
                var valnevikUrl = ConfigurationHelper.GetAppSettingStatic<string>("ValnevikAppUrl", "https://app.example/");
                return $"{valnevikUrl}#/{Context.ComplianceRegion}/{Context.CompanyLicence.DataFileGuid}/bankFeeds?action={action}";
            }
            return string.Empty;
        }

        public event EventHandler<BankFeedsUpdater.UpdateSuccessEventArgs> UpdateSuccess;
        /// <summary>
        /// Each On* method raises its event with the controller as sender, so subscribers never see
        /// the updater itself.
        /// </summary>
        protected virtual void OnUpdateSuccess(BankFeedsUpdater.UpdateSuccessEventArgs e)
        {
            UpdateSuccess?.Invoke(this, e);
        }

        public event EventHandler<BankFeedsUpdater.UpdateFaultedEventArgs> UpdateFaulted;
        protected virtual void OnUpdateFaulted(BankFeedsUpdater.UpdateFaultedEventArgs e)
        {
            UpdateFaulted?.Invoke(this, e);
        }

        public event EventHandler<BankFeedsUpdater.UpdateCancelledEventArgs> UpdateCancelled;
        protected virtual void OnUpdateCancelled(BankFeedsUpdater.UpdateCancelledEventArgs e)
        {
            UpdateCancelled?.Invoke(this, e);
        }

        public event EventHandler<BankFeedsUpdater.MessageBoxAlertEventArgs> MessageBoxAlert;
        protected virtual void OnMessageBoxAlert(BankFeedsUpdater.MessageBoxAlertEventArgs e)
        {
            MessageBoxAlert?.Invoke(this, e);
        }

        public void UpdateBankFeeds(IUIViewPresenter presenter, SynchronizationContext synchronizationContext)
        {
            var authenticator = new AuthenticationLauncher(Context, presenter, OAuthSettings.BankFeed);
            var result = authenticator.Authenticate();

            // A null result ends here: UpdateCancelled is raised with false and no updater is
            // created.
            if (result == null)
            {
                OnUpdateCancelled(new BankFeedsUpdater.UpdateCancelledEventArgs(false));
                return;
            }

            _updater = new BankFeedsUpdater(Context, synchronizationContext, result.Token.SessionToken);
            // Handlers are attached before Update() is called so events raised by the update reach
            // this controller.
            _updater.MessageBoxAlert += Updater_MessageBoxAlert;
            _updater.UpdateSuccess += Updater_UpdateSuccess;
            _updater.UpdateCancelled += Updater_UpdateCancelled;
            _updater.UpdateFaulted += Updater_UpdateFaulted;
            _updater.Update();
        }

        /// <summary>
        /// These four handlers only forward the updater's event args to the controller's matching
        /// event.
        /// </summary>
        void Updater_MessageBoxAlert(object sender, BankFeedsUpdater.MessageBoxAlertEventArgs e)
        {
            OnMessageBoxAlert(e);
        }

        void Updater_UpdateSuccess(object sender, BankFeedsUpdater.UpdateSuccessEventArgs e)
        {
            OnUpdateSuccess(e);
        }

        void Updater_UpdateFaulted(object sender, BankFeedsUpdater.UpdateFaultedEventArgs e)
        {
            OnUpdateFaulted(e);
        }

        void Updater_UpdateCancelled(object sender, BankFeedsUpdater.UpdateCancelledEventArgs e)
        {
            OnUpdateCancelled(e);
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIBankFeedAccount, IBankFeedAccount> list)
        {
            base.OnAfterDataListLoaded(list);

            // Every row receives the same list of all business objects, built once after loading.
            var dataList = list.Select(a => a.BusinessObject).ToList();
            foreach (var uiBankFeedAccount in list)
            {
                uiBankFeedAccount.SetFullBankFeedAccountList(dataList);
            }
        }

        /// <summary>
        /// Each access builds a new BindingList snapshot; adding or removing items in it does not
        /// change DataList, though the row objects are shared. Each row lands in exactly one of the
        /// two lists.
        /// </summary>
        public BindingList<UIBankFeedAccount> BankAccounts => new BindingList<UIBankFeedAccount>(DataList.Where(a => !IsCreditCard(a.BankAccountType)).ToList());
        public BindingList<UIBankFeedAccount> CreditCardAccounts => new BindingList<UIBankFeedAccount>(DataList.Where(a => IsCreditCard(a.BankAccountType)).ToList());

        private bool IsCreditCard(string bankAccountType)
        {
            // Matches the exact code "BMV" or any type containing "credit card" in any case, e.g.
            // "Visa Credit Card" gives true.
            return bankAccountType == "BMV" || bankAccountType.ToLower().Contains("credit card");
        }

        protected override void Cleanup()
        {
            if (_updater != null)
            {
                // Handlers are removed before UpdateCancel(), so events that cancelling raises are
                // not relayed to subscribers.
                _updater.MessageBoxAlert -= Updater_MessageBoxAlert;
                _updater.UpdateSuccess -= Updater_UpdateSuccess;
                _updater.UpdateCancelled -= Updater_UpdateCancelled;
                _updater.UpdateFaulted -= Updater_UpdateFaulted;
                _updater.UpdateCancel();
            }
            base.Cleanup();
        }
    }
}
