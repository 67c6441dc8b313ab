/*
 * Backs a form that edits one superannuation fund record. For APRA funds it fills the record from
 * a list of products. For self-managed funds it fills the record from an online ABN lookup.
 * Property-change notifications on the record drive both paths: an ABN edit on a self-managed fund
 * starts a background lookup, and a product-name edit copies the matching product's details into
 * the record. On save, the record goes into the container and is validated locally. If no error
 * results, a new self-managed pay-super fund is authenticated and its session token is attached to
 * the container.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.ApplicationServices.Container;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Entities.PayrollAU;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Services.Core;
    using VALNEVIK.Huxley.API.Services.PayrollAU;
    using VALNEVIK.Huxley.ApplicationServices.Payroll;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
    using VALNEVIK.Huxley.UI.Framework.Exception;
    using VALNEVIK.Huxley.UI.Model.Context.ARLive;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
    using VALNEVIK.Huxley.Utilities.ARLive.ABN;
    using VALNEVIK.Huxley.Utilities.OAuth;
    using VALNEVIK.Huxley.Utilities.Reflection;
    using Languages = VALNEVIK.Huxley.UI.Resources.Languages;

    public class SuperannuationFundDetailController : BaseControllerBusinessObject<IValidationService, ISuperannuationFund, UISuperannuationFund>
    {
        #region Private Fields
        /// <summary>
        /// Built on first read and then cached, so addresses added to the store later are not
        /// included. The list starts with an empty entry and then holds each address alias as both
        /// key and value.
        /// </summary>
        private List<KeyValuePair<string, string>> _electronicServiceAddressList;
        /// <summary>
        /// Set by the last APRA product-name lookup, and null when no product matched. SetFundType
        /// uses it to restore that product's identifier when the type is switched back to APRA.
        /// </summary>
        private ISuperannuationProduct _selectedApraFund;
        /// <summary>
        /// True only while UpdateDataRecord is writing fields. It makes OnUIModelPropertyChanged
        /// ignore the notifications those writes raise, so they do not start further lookups.
        /// </summary>
        private bool _suspendPropertyChange;
        private IAuthenticationLauncher _authenticationLauncher;
        private ILaunchMSuperUtility _launchMSuperUtility;
        #endregion

        #region Public Properties

        private ISuperannuationFundContext Context
        {
            get { return (ISuperannuationFundContext)base.Context; }
        }

        public IEnumerable<ISuperannuationProduct> SuperFundList
        {
            get
            {
                return this.Context.SuperProductsListStore.SuperannuationProducts;
            }
        }

        public List<KeyValuePair<string, string>> ElectronicServiceAddressList
        {
            get
            {
                if (this._electronicServiceAddressList == null)
                {
                    this._electronicServiceAddressList = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(string.Empty, string.Empty) };

                    foreach (var esa in this.Context.SuperProductsListStore.ElectronicServiceAddresses)
                    {
                        this._electronicServiceAddressList.Add(new KeyValuePair<string, string>(esa.Alias, esa.Alias));
                    }
                }

                return this._electronicServiceAddressList;
            }
        }

        public bool IsMPoweredServiceAvailable
        {
            // True unless the context reports that the product list failed to load.
            get { return !this.Context.FailedToLoadSuperProductsList; }
        }

        public bool IsRegisteredForPaySuper
        {
            // Asks the utility for the registration status on every read; the result is not
            // cached.
            get { return this.LaunchMSuperUtility.GetSuperRegistrationStatus() == LiveSuperServiceRegisterStatus.Registered; }
        }

        #endregion Public Properties

        public override ISuperannuationFund GetDataObject()
        {
            // With no id there is no stored fund to load, so null is returned instead of throwing.
            if (EntInfo.Id == null)
            {
                return null;
            }

            var container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));

            // A missing container, or a container without a fund, is treated as an unknown id and
            // raised as a UI exception.
            if (container == null || container.SuperannuationFund == null)
            {
                throw new HuxleyUIException(UIExceptionCode.HuxleyUIExceptionNoUIModelWithIdExists);
            }

            return container.SuperannuationFund;
        }

        public override ISuperannuationFund GetNewItem()
        {
            // Prepares a new container in the context; the return value is discarded and the fund
            // is created separately below.
            this.Context.GetNewContainerObject();
            ISuperannuationFund retval = ARLiveDynamicType<ISuperannuationFund>.NewInstance();
            ((dynamic)retval).IsNew = true;

            // A new fund is marked as pay-super only when the business is registered; otherwise
            // the flag keeps its default.
            if (this.IsRegisteredForPaySuper)
            {
                retval.IsPaySuperFund = true;
            }

            return retval;
        }

        internal void PopulateSuperValuesBasedOnSelectedFundName(string selectedFundName)
        {
            // Only APRA funds are looked up in the product list; for self-managed funds the name
            // comes from the ABN lookup instead.
            if (this.DataRecord.FundType == SuperannuationFundType.APRA)
            {
                // Matches on the exact name. No match stores null, which makes UpdateDataRecord
                // clear the product fields.
                this._selectedApraFund = this.SuperFundList.FirstOrDefault(a => a.SuperannuationProductName == selectedFundName);
                this.UpdateDataRecord(this._selectedApraFund);
            }
        }

        public void GetAbnInfoOnBackgroundThread(string abn)
        {
            // Each call creates its own worker, passes it the ABN, and wires both handlers; the
            // completion handler removes them again.
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += this.BackgroundThreadDoWork;
            backgroundWorker.RunWorkerCompleted += this.BackgroundThreadRunWorkerCompleted;
            backgroundWorker.RunWorkerAsync(abn);
        }

        private void BackgroundThreadRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                var abnOnLineInformation = (AbnOnLineInformation)e.Result;

                // A scrape error leaves the name and description unchanged.
                if (abnOnLineInformation.Status == AbnOnLineStatus.ErrorDuringWebScrape)
                {
                    return;
                }

                // Any status other than EntityFound clears the name. For example, EntityFound with
                // entity name "X" sets both the name and the description to "X". Setting the name
                // raises a change that reaches PopulateSuperValuesBasedOnSelectedFundName, which
                // does nothing for a self-managed fund.
                this.DataRecord.SuperProductName = abnOnLineInformation.Status == AbnOnLineStatus.EntityFound ? abnOnLineInformation.EntityName : null;

                this.DataRecord.Description = this.DataRecord.SuperProductName;
            }
            finally
            {
                // Runs even if reading the result throws, so every worker has its handlers removed
                // and is disposed.
                var backgroundWorker = sender as BackgroundWorker;
                if (backgroundWorker != null)
                {
                    backgroundWorker.DoWork -= this.BackgroundThreadDoWork;
                    backgroundWorker.RunWorkerCompleted -= this.BackgroundThreadRunWorkerCompleted;
                    backgroundWorker.Dispose();
                }
            }
        }

        private void BackgroundThreadDoWork(object sender, DoWorkEventArgs e)
        {
            var abn = (string)e.Argument;
            // Runs on the worker thread; the information returned becomes e.Result for the
            // completion handler.
            e.Result = this.Context.GetAbnOnLineInformation(abn);
        }

        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            // Notifications raised by UpdateDataRecord's own writes skip even the base handling.
            if (this._suspendPropertyChange)
            {
                return;
            }

            base.OnUIModelPropertyChanged(e);

            // Only ABN edits on a self-managed fund trigger a lookup; for APRA funds the ABN is
            // written from the selected product.
            if (e.ChangedObject.Equals(this.DataRecord) && e.PropertyName == ObjectDescriber.GetName(() => this.DataRecord.SuperProductAbn) && this.DataRecord.FundType == SuperannuationFundType.SelfManaged)
            {
                this.GetAbnInfoOnBackgroundThread(this.DataRecord.SuperProductAbn);
            }

            if (e.ChangedObject.Equals(this.DataRecord) && e.PropertyName == ObjectDescriber.GetName(() => this.DataRecord.SuperProductName))
            {
                this.PopulateSuperValuesBasedOnSelectedFundName(this.DataRecord.SuperProductName);
            }
        }

        private void UpdateDataRecord(ISuperannuationProduct fund)
        {
            this._suspendPropertyChange = true;

            if (fund == null)
            {
                // When no product matches, the name, id, ABN and identifier are cleared, but the
                // description keeps its previous value.
                this.DataRecord.SuperProductName = null;
                this.DataRecord.SuperProductId = null;
                this.DataRecord.SuperProductAbn = null;
                this.DataRecord.SuperFundIdentifier = null;
            }
            else
            {
                // The name is not rewritten because the product was matched on that exact name;
                // the description takes the product name.
                this.DataRecord.SuperFundIdentifier = fund.SuperFundIdentifier;
                this.DataRecord.SuperProductId = fund.SuperannuationProductId;
                this.DataRecord.SuperProductAbn = fund.SuperannuationProductAbn;
                this.DataRecord.Description = fund.SuperannuationProductName;
            }

            this._suspendPropertyChange = false;
        }

        #region Properties

        public IAuthenticationLauncher AuthenticationLauncher
        {
            get
            {
                // Created on first use from the context, its presenter and the login settings,
                // unless a launcher was assigned through the setter.
                return this._authenticationLauncher ?? (this._authenticationLauncher = new AuthenticationLauncher(this.Context, this.Context.Presenter, OAuthSettings.MSuperLogin));
            }

            set
            {
                this._authenticationLauncher = value;
            }
        }

        public bool IsPaySuperEditable
        {
            get
            {
                // A non-empty identifier is treated as meaning the self-managed fund is already
                // registered.
                var registeredSmsfAlreadyExists = !string.IsNullOrEmpty(this.DataRecord.SuperFundIdentifier);

                // If the fund is a registered SMSF we prevent the user editing the "Is Pay Super Fund" property
                return !(this.DataRecord.FundType == SuperannuationFundType.SelfManaged && this.DataRecord.IsPaySuperFund && registeredSmsfAlreadyExists);
            }
        }

        public bool IsFundTypeChangeable
        {
            get
            {
                // The fund type can be changed only while the record is still new.
                return this.DataRecord.IsNew;
            }
        }

        public bool IsFromEmployeePayrollDetail
        {
            get
            {
                // Read from the first parameter carried by the entity info.
                return EntInfo.GetParameter<bool>(0);
            }
        }

        public string LiveSuperInstruction
        {
            get
            {
                return this.DataRecord.FundType == SuperannuationFundType.SelfManaged && this.DataRecord.IsPaySuperFund
                           ? Languages.SuperannuationFundDetail_LiveSuperInstruction_Readonly
                           : Languages.SuperannuationFundDetail_LiveSuperInstruction_Default;
            }
        }

        #endregion Properties

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var superFundContainer = container as ISuperannuationFundContainer;

            if (superFundContainer == null)
            {
                return;
            }

            // A record that cannot be saved is not added to the container and adds no validation
            // results.
            if (!this.DataRecord.CanPerformSave)
            {
                return;
            }

            superFundContainer.SuperannuationFund = this.DataRecord.BusinessObject;
            // Local validation results are appended to any results the base call added, and an
            // error among them stops the save before authentication.
            results.AddRange(this.DataRecord.ValidationResultsLocal());

            if (results.Any(a => a.Severity == Severity.Error))
            {
                return;
            }

            this.PrepareContainerForUpdate(superFundContainer);
        }

        internal void PrepareContainerForUpdate(ISuperannuationFundContainer superFundContainer)
        {
            // Authentication runs only for a new self-managed pay-super fund; existing funds and
            // APRA funds get no token.
            if (this.DataRecord.FundType == SuperannuationFundType.SelfManaged && this.DataRecord.IsPaySuperFund && this.DataRecord.IsNew)
            {
                var authenticationNullable =
                    this.AuthenticationLauncher.Authenticate();

                // A null result ends the save with a security exception carrying the code that
                // HandlePerformActionException checks for.
                if (authenticationNullable == null)
                {
                    throw new HuxleySecurityException(ExceptionCodes.AuthenticationFailed1);
                }

                superFundContainer.AuthenticationToken = authenticationNullable.Token.SessionToken;
            }
        }

        public override bool HandlePerformActionException(Exception exception)
        {
            var exceptionSec = exception as HuxleySecurityException;

            if (exceptionSec != null)
            {
                // Returns true only for the authentication-failure code; every other exception
                // returns false.
                if (exceptionSec.ExceptionCode == ExceptionCodes.AuthenticationFailed1)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // After a successful save the record is marked as not dirty.
            this.DataRecord.ResetIsDirty();
        }

        protected override IDeletingService GetDeletingService()
        {
            return Context.CreateService<ISuperannuationFundService>(false);
        }

        public void LaunchSuperSignup()
        {
            this.LaunchMSuperUtility.CheckandLaunchSuper();
        }

        public void LaunchSmsfLearnMore()
        {
            this.LaunchMSuperUtility.LaunchSmsfLearnMore();
        }

        public void SetFundType(bool isApraTypeSelected)
        {
            // True maps to APRA and false to self-managed.
            var fundType = isApraTypeSelected ? SuperannuationFundType.APRA : SuperannuationFundType.SelfManaged;

            if (fundType == SuperannuationFundType.SelfManaged)
            {
                // Switching to self-managed drops the identifier. Switching to APRA restores it
                // from the last matched product, or sets null if none matched.
                this.DataRecord.SuperFundIdentifier = null;
            }
            else if (fundType == SuperannuationFundType.APRA)
            {
                this.DataRecord.SuperFundIdentifier = this._selectedApraFund != null ? this._selectedApraFund.SuperFundIdentifier : null;
            }

            // The type is assigned after the identifier, so anything reacting to the type change
            // already sees the new identifier.
            this.DataRecord.FundType = fundType;
        }

        public void ResetNonFundTypeData(bool isApraTypeSelected)
        {
            // Selecting APRA blanks the account, bank, service address and fund address fields.
            // Otherwise the membership number, website and product id are blanked. All of them are
            // set to empty strings, not null.
            if (isApraTypeSelected)
            {
                this.DataRecord.AccountNumber = string.Empty;
                this.DataRecord.BankNumber = string.Empty;
                this.DataRecord.ElectronicServiceAddress = string.Empty;
                this.DataRecord.FundAddress = string.Empty;
            }
            else
            {
                this.DataRecord.EmployerMembershipNumber = string.Empty;
                this.DataRecord.Website = string.Empty;
                this.DataRecord.SuperProductId = string.Empty;
            }
        }

        public ILaunchMSuperUtility LaunchMSuperUtility
        {
            get
            {
                // Created on first use from the context, unless a utility was assigned through the
                // setter.
                return this._launchMSuperUtility ?? (this._launchMSuperUtility = new LaunchMSuperUtility(this.Context));
            }

            set
            {
                this._launchMSuperUtility = value;
            }
        }
    }
}
