/*
 * Lets a user edit how an employee's net pay from one payment template is split across up to three
 * bank allocations, each set as a percentage or as a fixed amount. After initialization the
 * template comes from parameter 0. GetDataObject copies its stored allocations into a fresh
 * dictionary that holds every allocation slot. Changes to the number of accounts, or to an
 * allocation's amount or type, reset or recalculate the per-account amounts. On save, the
 * template's allocations are replaced only when they differ from the edited ones, and the user is
 * then asked whether to copy them to the employee's card.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using LLBLGen.HuxleyBindingClasses.HelperClasses;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Decorators;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Reflection;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class BankingDetailsTemplateController : BaseControllerBusinessObject<IPayRunValidationService, IDictionary<int, IEmployeePaymentTemplateAllocation>, UIEmployeePaymentTemplateAllocations>
    {
        /// <summary>
        /// Asks the yes/no question in UpdateCardBankingDetails; the constructor lets a caller
        /// supply its own instance.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;
        private static readonly decimal ZeroPercentage = 0;
        private static readonly decimal OneHundredPercentage = 100;
        /// <summary>
        /// Net pay to split; when the constructor gets null, NetAmount computes it from the
        /// template on first use and stores it here.
        /// </summary>
        private decimal? _netAmount;
        private UICardLookup _cardLookup;

        public BankingDetailsTemplateController(IMessageBoxAlert messageBoxAlert, decimal? netAmount = null)
        {
            _messageBoxAlert = messageBoxAlert;
            _netAmount = netAmount;
        }

        public BankingDetailsTemplateController() : this(new MessageBoxAlert(), null)
        {
        }

        /// <summary>
        /// Narrows the base context to the banking-details context, which supplies the validation
        /// conversion and the card update used on save.
        /// </summary>
        public new IBankingDetailsTemplateContext Context { get { return (IBankingDetailsTemplateContext) base.Context; } }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // The template must arrive as parameter 0; every other member reads it through
            // EmployeePaymentTemplate, so a missing one fails here rather than later.
            EmployeePaymentTemplate = EntInfo.GetParameter<IEmployeePaymentTemplate>(0);

            if (EmployeePaymentTemplate == null)
            {
                throw new Huxley.API.HuxleyApplicationException("You must provide an IEmployeePaymentTemplate object as first parameter");
            }
        }

        private IEmployeePaymentTemplate EmployeePaymentTemplate { get; set; }

        private decimal NetAmount
        {
            // The `??=`-style assignment caches the computed value, so CalculatedNetAmount runs at
            // most once per controller.
            get { return _netAmount ?? (_netAmount = EmployeePaymentTemplate.CalculatedNetAmount()).Value; }
        }

        public string EmployeeName
        {
            get
            {
                // Builds the employee's card lookup on first access and caches it in _cardLookup
                // for later calls.
                return (_cardLookup ?? (_cardLookup = (UICardLookup) DataRecord.BuildLookup<UICardLookup, ICardLookup>(EmployeePaymentTemplate.EmployeeId))).CardName;
            }
        }
        
        public override IDictionary<int, IEmployeePaymentTemplateAllocation> GetDataObject()
        {
            return CreateEmployeePaymentTemplateAllocations(EmployeePaymentTemplate);
        }

        /// <summary>
        /// Always returns an entry for every key from Allocation1 to Allocation3, so the UI can
        /// show three slots. Slots the template has no allocation for stay as
        /// AddEmployeePaymentTemplateAllocation created them.
        /// </summary>
        private IDictionary<int, IEmployeePaymentTemplateAllocation> CreateEmployeePaymentTemplateAllocations(IEmployeePaymentTemplate employeePaymentTemplate)
        {
            Dictionary<int, IEmployeePaymentTemplateAllocation> allocations = new Dictionary<int, IEmployeePaymentTemplateAllocation>();
            int maxAllocationKeyValue = (int)EmployeePaymentAllocationKey.Allocation3;

            for (int i = (int)EmployeePaymentAllocationKey.Allocation1; i <= maxAllocationKeyValue; i++)
            {
                IEmployeePaymentTemplateAllocation destination = allocations.AddEmployeePaymentTemplateAllocation(i);

                if (employeePaymentTemplate.EmployeePaymentTemplateAllocations.ContainsKey(i))
                {
                    CopyEmployeePaymentTemplateAllocation(employeePaymentTemplate.EmployeePaymentTemplateAllocations[i], destination);
                }
            }

            return allocations;
        }

        /// <summary>
        /// The destination's own BankingDetails object is captured first and filled from the
        /// source's details. It is put back after the top-level copy, so the destination keeps that
        /// object instead of whatever the top-level copy assigned.
        /// </summary>
        private static void CopyEmployeePaymentTemplateAllocation(IEmployeePaymentTemplateAllocation source, IEmployeePaymentTemplateAllocation destination)
        {
            var bankingDetails = destination.BankingDetails;

            InterfaceCopy.Copy(source.BankingDetails, bankingDetails);
            InterfaceCopy.Copy(source, destination);

            destination.BankingDetails = bankingDetails;
        }

        /// <summary>
        /// Builds the choices for the number-of-accounts picker: one entry per allocation key,
        /// valued by the key's integer and labelled with that integer in invariant culture.
        /// </summary>
        public List<KeyValuePair<int, string>> GetLocalisedNumberOfAllocationAccountsList()
        {
            var allocationCountList = new List<KeyValuePair<int, string>>();

            for (EmployeePaymentAllocationKey i = EmployeePaymentAllocationKey.Allocation1; i <= EmployeePaymentAllocationKey.Allocation3; i++)
            {
                int numberOfAllocationAccounts = (int)i;
                allocationCountList.Add(new KeyValuePair<int, string>(numberOfAllocationAccounts, numberOfAllocationAccounts.ToString(CultureInfo.InvariantCulture)));
            }

            return allocationCountList;
        }

        /// <summary>
        /// Offers the two allocation types with text localised for the current product profile.
        /// </summary>
        public List<KeyValuePair<AllocationType, string>> GetLocalisedAllocationTypeList()
        {
            return new List<KeyValuePair<AllocationType, string>>
            {
                new KeyValuePair<AllocationType, string>(AllocationType.Percentage, AllocationType.Percentage.GetLocalisedText(ProductProfile)),
                new KeyValuePair<AllocationType, string>(AllocationType.Amount, AllocationType.Amount.GetLocalisedText(ProductProfile))
            };
        }

        protected override void OnAfterDataRecordLoaded(UIEmployeePaymentTemplateAllocations dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            SetInitialAllocationAccounts();
        }

        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            base.OnUIModelPropertyChanged(e);

            // Exact type checks, so subclasses of these UI types do not trigger either handler.
            if (e.ChangedObject.GetType() == typeof(UIEmployeePaymentTemplateAllocations))
            {
                OnEmployeePaymentTemplateAllocationsChanged(e.PropertyName);
            }

            if (e.ChangedObject.GetType() == typeof(UIEmployeePaymentTemplateAllocation))
            {
                OnEmployeePaymentTemplateAllocationChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// A template with no allocations starts as a single account taking 100 percent of net pay.
        /// Otherwise the account count mirrors the stored allocations. Both paths then fill in the
        /// calculated amounts.
        /// </summary>
        private void SetInitialAllocationAccounts()
        {
            int numberOfAllocationAccounts = EmployeePaymentTemplate.EmployeePaymentTemplateAllocations.Count;

            if (numberOfAllocationAccounts == 0)
            {
                DataRecord.PaymentAllocation1.AllocationType = AllocationType.Percentage;
                DataRecord.PaymentAllocation1.AllocationAmount = OneHundredPercentage;
                DataRecord.NumberOfAllocationAccounts = 1;
            }
            else
            {
                DataRecord.NumberOfAllocationAccounts = numberOfAllocationAccounts;
            }

            SetCalculatedAmounts();
        }

        private void OnEmployeePaymentTemplateAllocationsChanged(string propertyName)
        {
            // Only a change to the account count matters at this level. Other properties of the
            // allocations container are ignored here.
            if (propertyName == ObjectDescriber.GetName<int>(() => DataRecord.NumberOfAllocationAccounts))
            {
                UpdateAllocationAccounts();
                SetCalculatedAmounts();
            }
        }

        private void OnEmployeePaymentTemplateAllocationChanged(string propertyName)
        {
            // Amount and type changes both recalculate the split and then re-run the
            // total-percentage check in non-strict mode, so the UI validation state stays current
            // while the user edits.
            if (propertyName == ObjectDescriber.GetName<UIEmployeePaymentTemplateAllocation, decimal>(allocation => allocation.AllocationAmount))
            {
                SetCalculatedAmounts();
                FireValidationStatusChanged(DataRecord.ValidateTotalPercentage(false), false);
            }

            if (propertyName == ObjectDescriber.GetName<UIEmployeePaymentTemplateAllocation, AllocationType>(allocation => allocation.AllocationType))
            {
                SetCalculatedAmounts();
                FireValidationStatusChanged(DataRecord.ValidateTotalPercentage(false), false);
            }
        }

        /// <summary>
        /// Resets the allocation that a new account count brings in: going to one resets allocation
        /// 1 to 100 percent; going to two resets allocation 2 to 0 percent and leaves allocation 1
        /// alone; going to three zeroes allocations 2 and 3. Any other count changes nothing.
        /// </summary>
        internal void UpdateAllocationAccounts()
        {
            int numberValue = DataRecord.NumberOfAllocationAccounts;

            // Property-change notifications are suppressed during the reset, so these writes do
            // not re-enter the amount/type handlers. The caller recalculates once afterwards.
            DataRecord.SuppressUIPropertyChanged = true;

            switch (numberValue)
            {
                case (int)EmployeePaymentAllocationKey.Allocation1:
                    UpdateAllocation(DataRecord.PaymentAllocation1, OneHundredPercentage, AllocationType.Percentage);
                    break;

                case (int)EmployeePaymentAllocationKey.Allocation2:
                    UpdateAllocation(DataRecord.PaymentAllocation2, ZeroPercentage, AllocationType.Percentage);
                    break;

                case (int)EmployeePaymentAllocationKey.Allocation3:
                    UpdateAllocation(DataRecord.PaymentAllocation2, ZeroPercentage, AllocationType.Percentage);
                    UpdateAllocation(DataRecord.PaymentAllocation3, ZeroPercentage, AllocationType.Percentage);
                    break;
            }

            DataRecord.SuppressUIPropertyChanged = false;
        }

        public void UpdateAllocation(UIEmployeePaymentTemplateAllocation paymentAllocation, decimal newAllocationAmount, AllocationType newAllocationType)
        {
            paymentAllocation.AllocationAmount = newAllocationAmount;
            paymentAllocation.AllocationType = newAllocationType;
        }

        /// <summary>
        /// Walks the active allocations in order, keeping a running remainder of net pay. Each
        /// allocation except the last takes either its percentage of the full net amount or its
        /// fixed amount, capped at what remains. The last one always takes the whole remainder.
        /// </summary>
        internal void SetCalculatedAmounts()
        {
            decimal remainingAmount = NetAmount;
            var numberOfAllocationAccounts = DataRecord.NumberOfAllocationAccounts;

            // Example: net 1000, three accounts, first 30 percent, second fixed 500. The first
            // gets min(300, 1000) = 300, leaving 700. The second gets min(500, 700) = 500, leaving
            // 200. The third gets 200.
            for (int i = 1; i <= numberOfAllocationAccounts; i++)
            {
                decimal allocationAmount;
                AllocationType allocationType;
                UIEmployeePaymentTemplateAllocation paymentAllocation;

                switch (i)
                {
                    case (int)EmployeePaymentAllocationKey.Allocation1:
                        paymentAllocation = DataRecord.PaymentAllocation1;
                        allocationAmount = paymentAllocation.AllocationAmount;
                        allocationType = paymentAllocation.AllocationType;
                        break;

                    case (int)EmployeePaymentAllocationKey.Allocation2:
                        paymentAllocation = DataRecord.PaymentAllocation2;
                        allocationAmount = paymentAllocation.AllocationAmount;
                        allocationType = paymentAllocation.AllocationType;
                        break;

                    // Allocation 3 contributes no amount or type of its own. When there are three
                    // accounts it is the last one, so it receives the remainder anyway.
                    default:
                        paymentAllocation = DataRecord.PaymentAllocation3;
                        allocationAmount = 0;
                        allocationType = AllocationType.Percentage;
                        break;
                }

                decimal amountToAllocate;

                if (i == numberOfAllocationAccounts)
                {
                    amountToAllocate = remainingAmount;
                }
                else
                {
                    // Percentages are taken of NetAmount, not of the remainder. With 80 percent
                    // then 50 percent, the second would want 500 but is capped at the 200 left.
                    amountToAllocate = (allocationType == AllocationType.Percentage)
                        ? Math.Min(NetAmount / 100 * allocationAmount, remainingAmount)
                        : Math.Min(allocationAmount, remainingAmount);
                }

                var calculatedAmount = RoundingUtility.Round(amountToAllocate, 2);

                // Negative amounts, for example from a negative net or remainder, are shown as
                // zero.
                paymentAllocation.CalculatedAmount = Math.Max(calculatedAmount, ZeroPercentage);

                // The remainder only shrinks when something positive was allocated, so a
                // non-positive amount leaves it unchanged for the next account.
                if (amountToAllocate > ZeroPercentage)
                {
                    remainingAmount -= calculatedAmount;
                }
            }
        }

        /// <summary>
        /// Null input yields no results. Otherwise exactly one allocations record is expected,
        /// because Single throws on zero or several.
        /// </summary>
        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            if (uiObjects == null)
            {
                return Enumerable.Empty<IUIValidationResult>();
            }

            var dataRecord = uiObjects.OfType<UIEmployeePaymentTemplateAllocations>().Single();
            var referenceData = ARLiveDynamicType<IPayRunValidationReferenceData>.NewInstance();
            var validationResult = new List<Huxley.API.Core.Validation.IValidationResult>();

            // Only the active allocations, up to NumberOfAllocationAccounts, are validated. Each
            // is validated against the same freshly created reference-data instance.
            for (int i = (int)EmployeePaymentAllocationKey.Allocation1; i <= dataRecord.NumberOfAllocationAccounts; i++)
            {
                validationResult.AddRange(ObjectService.ValidateAggregate(dataRecord.BusinessObject[i], referenceData));
            }

            var uiValidationResults = Context.AddFullObjectIValidationResultsToUIValidationResults(validationResult);

            // The strict total-percentage check adds only its error-severity results. Warnings
            // from it do not block saving.
            uiValidationResults.AddRange(dataRecord.ValidateTotalPercentage(true).Where(v => v.Severity == Huxley.API.Core.Validation.Severity.Error));

            return uiValidationResults;
        }

        /// <summary>
        /// Persists through SaveChanges and hands back the same object it was given.
        /// </summary>
        protected override object SaveChangesPerformSave(object objectToSave)
        {
            SaveChanges();
            return objectToSave;
        }

        /// <summary>
        /// Does nothing when the edited allocations match the template. Otherwise the template is
        /// rewritten first, so the card prompt that follows sends the new allocations.
        /// </summary>
        internal void SaveChanges()
        {
            if (!ArePaymentAllocationsChanged())
            {
                return;
            }

            UpdateEmployeePaymentTemplateAllocations();
            UpdateCardBankingDetails();
        }

        /// <summary>
        /// Rebuilds the template's allocations from the first NumberOfAllocationAccounts edited
        /// entries. Slots beyond the chosen count are dropped rather than saved.
        /// </summary>
        private void UpdateEmployeePaymentTemplateAllocations()
        {
            EmployeePaymentTemplate.EmployeePaymentTemplateAllocations.Clear();

            for (int i = (int)EmployeePaymentAllocationKey.Allocation1; i <= DataRecord.NumberOfAllocationAccounts; i++)
            {
                EmployeePaymentTemplate.EmployeePaymentTemplateAllocations.Add(i, DataRecord.BusinessObject[i]);
            }
        }

        /// <summary>
        /// Treats a different account count, or any stored allocation that differs from the edited
        /// one with the same key, as a change.
        /// </summary>
        private bool ArePaymentAllocationsChanged()
        {
            return EmployeePaymentTemplate.EmployeePaymentTemplateAllocations.Count != DataRecord.NumberOfAllocationAccounts ||
                EmployeePaymentTemplate.EmployeePaymentTemplateAllocations.Any(x => !CompareAllocations(x.Value, DataRecord.BusinessObject[x.Key]));
        }

        /// <summary>
        /// Compares amount, type and four banking fields only. Differences in any other field do
        /// not count as a change.
        /// </summary>
        private bool CompareAllocations(IEmployeePaymentTemplateAllocation allocation1, IEmployeePaymentTemplateAllocation allocation2)
        {
            return allocation1.AllocationAmount == allocation2.AllocationAmount &&
                allocation1.AllocationType == allocation2.AllocationType &&
                allocation1.BankingDetails.ABAAccountNumber == allocation2.BankingDetails.ABAAccountNumber &&
                allocation1.BankingDetails.AccountName == allocation2.BankingDetails.AccountName &&
                allocation1.BankingDetails.AccountNumber == allocation2.BankingDetails.AccountNumber &&
                allocation1.BankingDetails.BankNumber == allocation2.BankingDetails.BankNumber;
        }

        /// <summary>
        /// Shows a yes/no question naming the employee. Only Yes updates the employee's card,
        /// setting the pay method to electronic with the template's current allocations.
        /// </summary>
        public void UpdateCardBankingDetails()
        {
            string message = string.Format(Languages.BankingDetails_UpdateEmployeeCard, EmployeeName);

            if (_messageBoxAlert.Show(MessageBoxAlertType.Question, message, MessageBoxAlertButtons.YesNo) == DialogResult.Yes)
            {
                Context.UpdateEmployeePaymentDetails(EmployeePaymentTemplate.EmployeeId, PayMethod.Electronic, EmployeePaymentTemplate.EmployeePaymentTemplateAllocations);
            }
        }
    }
}
