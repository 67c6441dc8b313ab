/*
 * Backs the pay-employee form. It loads an employee payment event through a pay-employee context
 * container, or a reversal container in reversal mode, and keeps the event's payment allocations
 * (keys 1 to 3) in step with the UI models. When the payment method is changed to electronic
 * payment, it seeds allocations from the employee's stored pay allocations and splits the event
 * amount across them. It also supplies cheque, remittance and payslip printing parameters, and
 * runs STP tasks through an auth token from the IDAM authenticator: reading pay-run status,
 * sending pay events and declaring a pay run. Several members read the current container, so they
 * assume the event has already been loaded.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.FormValidation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Registers;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Parameters;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.RF.API;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Cheques;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Facades.Tax;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.API.Enums;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll
{
    /// <summary>
    /// Builds on the event controller base, typed by the payment event service, business-object
    /// interface and UI list and record types, and adds the company-default-form, pay-employee and
    /// STP interfaces.
    /// </summary>
    public class PayEmployeeController
        : BaseControllerEvent
            <
            IIntEmployeePaymentEventService,
            IEmployeePaymentEvent,
            UIEmployeePaymentEventList,
            UIEmployeePaymentEvent
            >,
        ICompanyDefaultFormController,
        IPayEmployeeController,
        IStpBaseController,
        IStpDeclarationController
    {
        /// <summary>
        /// Caches the caller that IsCalledFrom detects. While it stays Unknown, detection runs
        /// again on every call.
        /// </summary>
        private CallingForm _isCalledFrom = CallingForm.Unknown;

        #region Instance variables
        /// <summary>
        /// Payment method the event had when it was loaded. SetEmployeePaymentEventAllocations
        /// compares against it so that allocations are seeded only when the method is changed to
        /// electronic payment, not when the event was already electronic.
        /// </summary>
        internal PaymentMethodEmployee _epeOriginalPaymentMethod;
        /// <summary>
        /// Event id shown on the form. It is set on load and filled lazily by EventIdRead, and null
        /// means it is not known yet.
        /// </summary>
        private string _lastEventIdRead;
        private ICompanyDefaultFormClientService companyDefaultFormClientService;
        #endregion

        #region constructor
        /// <summary>
        /// Authenticator supplied through the constructor. When it is null, the IdamAuthenticator
        /// property creates a default one on first use.
        /// </summary>
        private IIdamAuthenticator _idamAuthenticator;

        #region BaseControllerEvent implementation


        /// <summary>
        /// Initializes a new instance of the Pay Employee controller.
        /// </summary>
        public PayEmployeeController() { }

        /// <summary>
        /// Initializes a new instance of the Pay Employee controller.
        /// </summary>
        public PayEmployeeController(IIdamAuthenticator authenticator)
        {
            _idamAuthenticator = authenticator;
        }
        #endregion
        #endregion
        #region UI methods

        /// <summary>
        /// Pairs each of the three employee payment methods with its text localised for the current
        /// product profile, in the order cheque, direct deposit, electronic payment, for a
        /// selection list.
        /// </summary>
        public List<KeyValuePair<PaymentMethodEmployee, String>> GetPaymentMethodList()
        {
            return new List<KeyValuePair<PaymentMethodEmployee, String>>
                       {
                           new KeyValuePair<PaymentMethodEmployee, String>(PaymentMethodEmployee.Cheque, ((PaymentMethodEmployee)PaymentMethodEmployee.Cheque).GetLocalisedText(ProductProfile)),
                           new KeyValuePair<PaymentMethodEmployee, String>(PaymentMethodEmployee.DirectDeposit, ((PaymentMethodEmployee)PaymentMethodEmployee.DirectDeposit).GetLocalisedText(ProductProfile)),
                           new KeyValuePair<PaymentMethodEmployee, String>(PaymentMethodEmployee.ElectronicPayment, ((PaymentMethodEmployee)PaymentMethodEmployee.ElectronicPayment).GetLocalisedText(ProductProfile))
                       };
        }

        /// <summary>
        /// Gets a bool indicating whether category tracking is allowed
        /// </summary>
        public bool UseCategoryTracking
        {
            get
            {
                // Treats missing company preferences as tracking off instead of throwing.
                return CompanyPreferences != null && CompanyPreferences.TrackCategories;
            }
        }

        /// <summary>
        /// For the event held in the loaded container (matched by Id), the container's flag is
        /// used; any other event falls back to the base rule. A null event gives false.
        /// </summary>
        public bool IsFinanciallyEditable(UIEmployeePaymentEvent busEvent)
        {
           var result = false;
            if (busEvent != null)
            {
                var container = Context.GetContainerObject();
                if (container != null && container.EmployeePaymentEvent != null
                    && container.EmployeePaymentEvent.Id == busEvent.Id)
                {
                    result = container.IsFinancialEditable;
                }
                else
                {
                    result = base.IsFinanciallyEditable(busEvent);
                }
            }
            return result;
        }

        /// <summary>
        /// Same container-first rule: the loaded event uses the container's cached reconciled flag,
        /// and any other id asks the presentation service whether a journal line of that business
        /// event is reconciled.
        /// </summary>
        public bool IsBusinessEventReconciled(int eventId)
        {
            var isReconciled = false;

            var container = Context.GetContainerObject();
            if (container != null && container.EmployeePaymentEvent != null && container.EmployeePaymentEvent.Id == eventId)
            {
                isReconciled = container.IsJournalTransactionHasReconciled;
            }
            else
            {
                var service = Context.CreateService<IPresentationService>();
                isReconciled = service.JournalTransactionHasReconciledLineItemByBusinessEventId(eventId);
            }
            return isReconciled;

        }

        public List<KeyValuePair<UIDocumentAction, string>> GetPaySlipDeliveryStatusList()
        {
            var uiDocumentStatuses = new List<KeyValuePair<UIDocumentAction, string>>();

            // Every value of the enum is listed in declaration order, so a new enum member appears
            // here without further change.
            foreach (UIDocumentAction enumVal in Enum.GetValues(typeof(UIDocumentAction)))
            {
                uiDocumentStatuses.Add(new KeyValuePair<UIDocumentAction, string>(enumVal, enumVal.GetLocalisedText(ProductProfile)));
            }

            return uiDocumentStatuses;
        }

        /// <summary>
        /// Converts business allocations into UI models under the same keys. Each is marked not
        /// empty, so UpdatePaymentAllocation keeps and updates that slot rather than removing it.
        /// </summary>
        public IDictionary<int, UIEmployeePaymentEventAllocation> CreateUiEmployeePaymentEventAllocations(
                IDictionary<int, IEmployeePaymentEventAllocation> boEmployeePaymentEventAllocations)
        {
            var uiEmployeePaymentEventAllocations = new Dictionary<int, UIEmployeePaymentEventAllocation>();

            foreach (var kvp in boEmployeePaymentEventAllocations)
            {
                var uiAllocaiton = ConstructUIModel<IEmployeePaymentEventAllocation, UIEmployeePaymentEventAllocation>
                                            (kvp.Value);
                uiAllocaiton.IsEmpty = false;
                uiEmployeePaymentEventAllocations.Add(kvp.Key, uiAllocaiton);
            }
            return uiEmployeePaymentEventAllocations;
        }

        public void UpdateEmployeePaymentEventAllocations(UIEmployeePaymentEventAllocations newAllocations)
        {
            // The UI holds three fixed slots mapped to keys 1, 2 and 3, and each slot is added,
            // overwritten or removed independently of the others.
            UpdatePaymentAllocation(newAllocations.PaymentAllocation1, 1);
            UpdatePaymentAllocation(newAllocations.PaymentAllocation2, 2);
            UpdatePaymentAllocation(newAllocations.PaymentAllocation3, 3);
        }

        public IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults();
        }

        #endregion
        #region Internal Properties

        private IIdamAuthenticator IdamAuthenticator
        {
            // Creates the default authenticator from the IdamClient singleton and the context only
            // when none was injected, then reuses it.
            get { return _idamAuthenticator ?? (_idamAuthenticator = new IdamAuthenticator(IdamClient.Instance, Context)); }
        }

        public bool IsCalledFrom(CallingForm formToCheck)
        {
            // Detection succeeds only when there are at least two parameters, the first a
            // UIBankFeedStatementLine and the second a UIAccount. For example, [statement line,
            // account] gives MatchTransactions, while [account, statement line] stays Unknown.
            // Once MatchTransactions is found it is cached and not checked again.
            if (_isCalledFrom == CallingForm.Unknown)
            {
                // this one is a bit tricky. It's either called from a normal payment of linked transaction or from
                // from match bank transactions. we have to make sure it's from match bank transactions because it 
                // needs to be constructed differently
                _isCalledFrom = CallingForm.Unknown;
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() >= 2)
                    {
                        if (EntInfo.Parameters[0] is UIBankFeedStatementLine)
                        {
                            if (EntInfo.Parameters[1] is UIAccount)
                            {
                                _isCalledFrom = CallingForm.MatchTransactions;
                            }
                        }
                    }
                }
            }

            return _isCalledFrom == formToCheck;
        }
        #endregion public instance fields

        #region Public properties

        public VALNEVIK.Huxley.API.ValueObjects.EtpCodeType? EtpReasonCode
        {
            // Read from the current container, so it is only meaningful once the event has been
            // loaded.
            get { return Context.GetContainerObject().EtpReasonCode; }
        }

        /// <summary>
        /// Indicates if current employee payment event can be reversed
        /// </summary>
        public bool CanReverse
        {
            get
            {
                // Reversal is offered only in read mode and never while a reversal is itself being
                // edited. If the company does not allow changeable transactions, any displayed
                // event can be reversed; otherwise only one that is no longer financially editable
                // can. For example, read mode, changeable transactions on and a container flag of
                // false gives true.
                if (EntInfo.Mode == EditMode.Read)
                {
                    if (InReversalMode) return false;
                    if (!CompanyPreferences.ChangeableTransactions) return true;
                    if (DataRecord != null) return !Context.GetContainerObject().IsFinancialEditable;
                    return !IsFinanciallyEditable(DataRecord);
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates the last event id has been read from the database.
        /// </summary>
        public string EventIdRead
        {
            get
            {
                // The id is fetched only once the record is loaded and has an account. Reversal
                // mode uses the reversal numbering, and other events use the next id for the
                // account. The result is cached, and while there is no account it stays null and
                // is retried on later reads.
                if (IsDataRecordLoaded)
                {
                    if (_lastEventIdRead == null)
                    {
                        if (DataRecord.Account != null)
                        {
                            if (InReversalMode)
                            {
                                _lastEventIdRead = ObjectService.GetNextReversalEventId();
                            }
                            else
                            {
                                _lastEventIdRead = ObjectService.GetNextEventId(DataRecord.Account.Id);
                            }
                        }
                    }                    
                }
                return _lastEventIdRead;
            }
        }
        #endregion
        #region Overriden methods
        /// <summary>
        /// After the reversal has been loaded we will want to create a default memo with the original event id
        /// </summary>
        /// <param name="orginal"></param>
        protected override void OnAfterLoadReversal(UIEmployeePaymentEvent orginal)
        {
            // Notifications are suppressed so that the generated memo is set without raising UI
            // property changes. They must be switched back on afterwards, or later edits would go
            // unnoticed. The memo combines the original event id with its short date in the
            // context culture.
            DataRecord.SuppressUIPropertyChanged = true;
            DataRecord.Memo = String.Format(Languages.Transaction_ReversalMemoText,
                                        orginal.EventId,
                                        orginal.DateOccurred.GetFormattedDateShort(Context.Culture));
            DataRecord.SuppressUIPropertyChanged = false;

        }

        /// <summary>
        /// A reference to the context
        /// </summary>
        private new IPayEmployeeContext Context
        {
            // Narrows the base context to the pay-employee context that the container methods
            // need. The cast throws if the base context is of another type.
            get { return (IPayEmployeeContext)base.Context; }
        }

        public override IEmployeePaymentEvent GetDataObject()
        {
            // A record with no id is new and has no stored object to return.
            if (EntInfo.Id == null) return null;

            var container = (InReversalMode) 
                ? Context.GetReversalContainerObject(Convert.ToInt32(EntInfo.Id)) 
                : Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));

            // A missing container or event throws EntityNotFound rather than returning null, so
            // callers can tell a new record from a missing one.
            if (container == null || container.EmployeePaymentEvent == null) 
                throw new HuxleyUIException(UIExceptionCode.EntityNotFoundException);
            return container.EmployeePaymentEvent;
        }

        /// <summary>
        /// This method will return the StpPayRunStatus depending on the EmployeePaymentEvent specified by
        /// the authToken. If the checkExisting bool is true, it will check to see if the container exists and
        /// retrieve StpPayRunStatus from the container, however if the optional variable is set to false, it
        /// will create/overwrite the container depending if it exists with a new container object.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="checkExisting"></param>
        /// <returns></returns>
        public StpPayRunStatus GetStpPayRunStatus(string authToken, bool checkExisting = false)
        {
            IPayEmployeeContainer container;
            // When true, the container for EntInfo.Id is used; otherwise the current container is
            // used. Either way the status below is fetched again.
            if (checkExisting)
            {
                container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
            }
            else
            {
                container = Context.GetContainerObject();
            }

            if (container == null || container.EmployeePaymentEvent == null)
                throw new HuxleyUIException(UIExceptionCode.EntityNotFoundException);

            // Each call asks the context for the status by entity id and the auth token, and
            // stores the result on the container's event before returning it.
            container.EmployeePaymentEvent.OriginalEventStpPayRunStatus = Context.GetStpPayRunStatus(Convert.ToInt32(EntInfo.Id), authToken);
            return container.EmployeePaymentEvent.OriginalEventStpPayRunStatus;
        }

        public bool SendPayEvent(string authToken)
        {
            // Only the success flag is passed back, and any other detail of the send result is
            // dropped.
            var isSuccess = Context.SendAllPayEvents(authToken).IsSuccess;

            return isSuccess;
        }

        /// <summary>
        /// After load, the employee is injected, and so is the account's current balance when an
        /// account is set. A reversal shows the container's next event id because it gets its own
        /// number; any other event shows its own id. The loaded payment method is kept for later
        /// comparison in SetEmployeePaymentEventAllocations.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(
            UIEmployeePaymentEvent dataRecord)
        {
            var container = Context.GetContainerObject();
            dataRecord.InjectEmployee(container.Employee);
			if (dataRecord.Account != null)
            {
               dataRecord.Account.InjectCurrentBalance(container.AccountBalance);
            }
            if (InReversalMode)
            {
                _lastEventIdRead = container.NextEventId;                
            }
            else
            {
                _lastEventIdRead = container.EmployeePaymentEvent.EventId;
            }

            _epeOriginalPaymentMethod = container.EmployeePaymentEvent.PaymentMethod;
            
        }

        protected override void SetContainerWithObjectsToProcess(
            IObjectContainer container,
            List<IUIValidationResult> results)
        {
            // Only a pay container receives the edited business object; any other container is
            // left untouched and no results are added.
            var payContainer = container as IPayEmployeeContainer;
           
            if (payContainer == null) return;
            payContainer.EmployeePaymentEvent = DataRecord.BusinessObject;

            // Records that do not support local validation add no results, so the list may come
            // back unchanged.
            var validatableLocal = DataRecord as IUIValidatableLocal;
            if (validatableLocal == null) return;
            results.AddRange(validatableLocal.ValidationResultsLocal());
        }


        /// <summary>
        /// Gets set as the return value of the display.
        /// </summary>
        public int? GetFormReturnValue()
        {
            // Lets the caller that opened the form learn which event was shown or saved.
            return DataRecord.Id;
        }

      #endregion
        #region private methods

        //copy the values in 
        private void CopyPaymentAllocation(UIEmployeePaymentEventAllocation source, IEmployeePaymentEventAllocation destination)
        {
            // The destination and its BankingDetails must already exist, since values are written
            // into them and not replaced.
            destination.AllocationAmount = source.AllocationAmount;
            destination.CalculatedAmount = source.CalculatedAmount;
            destination.AllocationType = source.AllocationType;

            destination.BankingDetails.AccountName = source.BankingDetails.AccountName;
            destination.BankingDetails.ABAAccountNumber = source.BankingDetails.ABAAccountNumber;
            destination.BankingDetails.AccountNumber = source.BankingDetails.AccountNumber;
            destination.BankingDetails.BankNumber = source.BankingDetails.BankNumber;
            // Detail1 always follows the event's statement text instead of the source's own value,
            // so the first banking detail line matches the statement text.
            destination.BankingDetails.Detail1 = DataRecord.StatementText;
            destination.BankingDetails.Detail2 = source.BankingDetails.Detail2;
            destination.BankingDetails.Detail3 = source.BankingDetails.Detail3;
        }


        private void UpdatePaymentAllocation(UIEmployeePaymentEventAllocation paymentAllocation, int allocationKey)
        {
            // An empty slot removes its key, which is a no-op if the key is absent.
            if (paymentAllocation.IsEmpty)
            {
                DataRecord.EmployeePaymentEventAllocations.Remove(allocationKey);
                return;
            }
            // An existing key is updated in place, keeping the same business object; a new key
            // gets a fresh object from the object service.
            if (DataRecord.EmployeePaymentEventAllocations.ContainsKey(allocationKey))
            {
                CopyPaymentAllocation(paymentAllocation,
                        DataRecord.EmployeePaymentEventAllocations[allocationKey]);
            }
            else
            {
                DataRecord.EmployeePaymentEventAllocations.Add(allocationKey, CreateBoPaymentAllocation(paymentAllocation));
            }
        }

        private IEmployeePaymentEventAllocation CreateBoPaymentAllocation(UIEmployeePaymentEventAllocation source)
        {
            var newBoAllocation = ObjectService.GetNewEmployeePaymentEventAllocation();

            CopyPaymentAllocation(source, newBoAllocation);
            return newBoAllocation;
        }


        #endregion
        #region private properties

        #endregion

        #region ICompanyDefaultFormController Members

        public IDictionary<int, UIEmployeePaymentEventAllocation> SetEmployeePaymentEventAllocations(
                IDictionary<int, UIEmployeePaymentEventAllocation> employeePaymentEventAllocations)
        {
            // Seeding happens only when the record is now electronic payment, has no allocations
            // yet, was not electronic when loaded and is not a reversal. In every other case the
            // dictionary passed in is returned unchanged.
            if (DataRecord.PaymentMethod == PaymentMethodEmployee.ElectronicPayment &&
                DataRecord.EmployeePaymentEventAllocations.Any() == false &&
                _epeOriginalPaymentMethod != PaymentMethodEmployee.ElectronicPayment &&
           !InReversalMode)
            {
                var contextobject = Context.GetContainerObject().Employee;
                var employee = contextobject as IEmployee;
                // The employee must also be paid by electronic payment; otherwise the incoming
                // dictionary is returned as is.
                if (employee != null && employee.PaymentMethod == PayMethod.ElectronicPayment)
                {
                    // The incoming dictionary is replaced, not merged, with copies of each
                    // employee pay allocation under the same key. Here Detail1 comes from the
                    // employee's banking details.
                    employeePaymentEventAllocations = new Dictionary<int, UIEmployeePaymentEventAllocation>();
                    var service = Context.CreateService<IEmployeePaymentEventService>();
                    foreach (var allocation in employee.PayAllocations)
                    {
                        employeePaymentEventAllocations.Add(allocation.Key, new UIEmployeePaymentEventAllocation(service.GetNewEmployeePaymentEventAllocation()));
                        employeePaymentEventAllocations[allocation.Key].AllocationAmount =
                            allocation.Value.AllocationAmount;
                        employeePaymentEventAllocations[allocation.Key].AllocationType =
                            allocation.Value.AllocationType;
                        employeePaymentEventAllocations[allocation.Key].BankingDetails.AccountName =
                            allocation.Value.BankingDetails.AccountName;
                        employeePaymentEventAllocations[allocation.Key].BankingDetails.ABAAccountNumber =
                            allocation.Value.BankingDetails.ABAAccountNumber;
                        employeePaymentEventAllocations[allocation.Key].BankingDetails.AccountNumber =
                            allocation.Value.BankingDetails.AccountNumber;
                        employeePaymentEventAllocations[allocation.Key].BankingDetails.BankNumber =
                            allocation.Value.BankingDetails.BankNumber;
                        employeePaymentEventAllocations[allocation.Key].BankingDetails.Detail1 =
                            allocation.Value.BankingDetails.Detail1;
                        employeePaymentEventAllocations[allocation.Key].BankingDetails.Detail2 =
                            allocation.Value.BankingDetails.Detail2;
                        employeePaymentEventAllocations[allocation.Key].BankingDetails.Detail3 =
                            allocation.Value.BankingDetails.Detail3;
                    }

                    // Requires the employee's allocation keys to run from 1 to their count and
                    // Amount to have a value. The last allocation takes whatever remains, a
                    // percent allocation takes that percentage of the full amount rounded to 2
                    // places, and a fixed allocation is capped at what remains.
                    if (employeePaymentEventAllocations.Any())
                    {
                     var allocationCount = employee.PayAllocations.Count;
                        var remainingAmount = DataRecord.Amount.Value;
                        var calculatedAmount = DataRecord.Amount.Value;
                        // Example: an amount of 1000 with allocation 1 fixed at 300, allocation 2
                        // at 50 percent and a third allocation gives 300 (700 left), then 500 (200
                        // left), and the last takes 200.
                        for (int i = 1; i <= allocationCount; i++)
                        {
                            var thisAllocation = employeePaymentEventAllocations[i];
                            var allocationAmount = thisAllocation.AllocationAmount;
                            var allocationType = thisAllocation.AllocationType;
                            var currentAllocation = 0m;

                            if (i == allocationCount)
                            {
                                currentAllocation = remainingAmount;
                            }
                            else if (allocationType == AllocationType.Percent)
                            {
                                currentAllocation =
                                    ((calculatedAmount/100) * allocationAmount).Round(2);
                            }
                            else
                            {
                                currentAllocation = allocationAmount < remainingAmount
                                                        ? allocationAmount
                                                        : remainingAmount;
                            }

                            thisAllocation.CalculatedAmount = currentAllocation.Round(2);
                            // Only a positive amount reduces the remainder, so a zero allocation
                            // leaves it unchanged for the next slot.
                            if (currentAllocation > 0)
                            {
                                remainingAmount -= currentAllocation;
                            }
                        }
                    }
                }
            }

            return employeePaymentEventAllocations;
        }

        public int? GetDefaultAccountSetting()
        {
            IUIDefaultAccount result = null;
            // Each payment method maps to its own disbursements liability default; a method with
            // no case, or no matching default, gives null.
            switch (DataRecord.PaymentMethod)
            {
                case PaymentMethodEmployee.ElectronicPayment:
                    result = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.DisbursementsLiabilityEft);
                    break;
                case PaymentMethodEmployee.Cheque:
                    result = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.DisbursementsLiabilityCheque);
                    break;
                case PaymentMethodEmployee.DirectDeposit:
                    result = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.DisbursementsLiabilityDirectDeposit);
                    break;
            }

            return result != null ? (int?)result.AccountId : null;
        }

        public bool IsDirty { get { return DataRecord.IsDirty; } }

        #endregion

        #region IPrintingController Members

        public FormPrintingParams GetPrintChequeParams()
        {
            // The stored event is reloaded from the object service, so the id and account come
            // from it rather than from the edited record. One copy is printed with the business
            // stub cheque layout.
            var paymentEvent = ObjectService.GetItemById(DataRecord.Id);
            var chequeParams = 
                new FormChequeParams
                {
                    RecordId = paymentEvent.Id,
                    NoOfCopies = 1,
                    AccountId = paymentEvent.AccountId,
                    Layout = ChequeLayout.BusinessStubCheque
                };

            return chequeParams;
        }

        public FormTemplateDefinition GetPrintChequeTemplateDefinition(IFormsFactory formsFactory)
        {
            // Picks the first cheque-category template of cheque type, or null when there is none.
            return formsFactory.GetFormTemplateDefinitions(FormCategories.Cheque).FirstOrDefault(t => t.TemplateType == FormTemplateType.Cheque);
        }

        public FormPrintingParams GetPrintRemittanceParams()
        {
            return new FormPrintingParams(DataRecord.Id)
            {
                NoOfCopies = 1
            };

        }

        public FormTemplateDefinition GetPrintPaySlipsTemplateDefinition(IFormsFactory formsFactory)
        {
            var summaryTemplates = formsFactory.GetFormTemplateDefinitions(FormCategories.PayrollForm);
            // Prefers the payslip template last used for the company and falls back to the first
            // payroll template, or null when the category is empty.
            return summaryTemplates.FirstOrDefault(t => t.FormTemplateName == LastUsedPaySlipForm)
                   ??  summaryTemplates.FirstOrDefault();
        }

        public void MarkAsPrinted()
        {
            // The service takes arrays of ids and event ids, so this record is passed as
            // single-element arrays.
            ObjectService.SetChequeAlreadyPrinted(new[] { DataRecord.Id }, new[] { DataRecord.EventId });
        }

        #endregion

        #region IPaySlipDeliveryController Members

        public void MarkAsPaySlipDelivered()
        {
            // Records email delivery of the payslip for this one event.
            ObjectService.UpdateDocumentActionPerformed(new[]{DataRecord.Id}, DocumentAction.DeliveredEmail);
        }

        #endregion
        #region template properites

        private string LastUsedPaySlipForm
        {
            get
            {
                return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.PaySlip);
            }
        }

        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            // Created from the context on first read unless the setter has supplied another
            // service beforehand.
            get { return companyDefaultFormClientService ?? (companyDefaultFormClientService = new CompanyDefaultFormClientService(Context)); }
            set { companyDefaultFormClientService = value; }
        }

        public bool IsStpEnabled
        {
            get
            {
                return Context.IsStpRegistered;
            }
        }

        public Guid PayRunId { get { return DataRecord.PayRunId; } }
        public StpPayRunStatus OriginalEventStpPayRunStatus { get { return DataRecord.OriginalEventStpPayRunStatus; } }
        /// <summary>
        /// True only for a reversal that has not been saved.
        /// </summary>
        public bool IsNewReversal { get { return DataRecord.IsReversal && DataRecord.IsNew; } }

        private bool _isStpPhase2
        {
            get
            {
                return Context.IsStpPhase2;
            }
        }

        /// <summary>
        /// True whenever the context is not STP phase 2.
        /// </summary>
        public bool IsStp1AndDeprecated
        {
            get { return !_isStpPhase2; }
        }

        public string GetAuthToken()
        {
            // Only the company name is set on the file information passed to the authenticator.
            var compFile = new CompanyFileInformation
            {
                CompanyFileName = Context.Company.CompanyName
            };

            // Each call goes back to the authenticator. DeclareStpPayRun and
            // CanLaunchPayrollReportingPortal both call this method.
            return IdamAuthenticator.LogInAndGetAuthToken(compFile);
        }


        public bool CanLaunchPayrollReportingPortal()
        {
            // Without STP registration, or when no token comes back, the portal is not launched.
            if (!IsStpEnabled) { return false; }

            var authToken = GetAuthToken();

            if (string.IsNullOrWhiteSpace(authToken)) { return false; }

            // Pending pay events are sent before launch, and true is returned whatever the send
            // result.
            Context.SendAllPayEvents(authToken);

            return true;

        }

        public string ValnevikAppUrl
        {
            get
            {
                // Reads the app setting and falls back to the built-in default when the setting is
                // absent.
                return ConfigurationHelper.GetAppSettingStatic("ValnevikAppUrl", "https://app.ledgerhub.example/");
            }
        }

        #endregion

        public bool IsStpPhase2 { get { return _isStpPhase2; } }

        public IEnumerable<IValidationResult> DeclareStpPayRun(string declarerName, string userRole)
        {
            // Declares the pay run of the current record with a fresh auth token and the declarer
            // details, and returns the service's validation results.
            var service = Context.CreateService<IPayRunContainerService>();
            var container = new DeclareStpPayRunContainer
            {
                PayrunId = PayRunId,
                AuthToken = GetAuthToken(),
                DeclarerName = declarerName,
                UserRole = userRole
            };

            return service.DeclareStpPayRun(container);
        }
    }
}
