/*
 * Edits how an employee's net pay is split across up to three bank accounts and writes the result
 * back to the employee. On initialisation the controller reads the original allocations, net
 * amount, employee id, card name and read-only flag from positional entity parameters. When the
 * data record is loaded or created, each of its three allocation slots is cloned from the original
 * with the same key and its dirty flag cleared. While editing, GetCalculatedAmounts previews each
 * account's share, and IsTotalPercentageInvalid and PaymentAllocationsIsDirty check the edit.
 * UpdateCardBankingDetails fetches the employee through the card service, syncs all three slots
 * into its pay allocations under keys 1 to 3, and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.MessageContainer;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Formatters;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll
{
    public class BankingDetailsController :
        BaseControllerBusinessObject<IIntEmployeePaymentEventService, IUIEmployeePaymentEventAllocations, UIEmployeePaymentEventAllocations>
    {
        // Allocation Keys
        private const int Allocation1Key = 1;
        private const int Allocation2Key = 2;
        private const int Allocation3Key = 3;

        #region Nbr Allocation

        /// <summary>
        /// Bounds on how many original allocations OriginalNumberOfAllocationAccounts maps to an
        /// account count; any count outside 1 to 3 falls back to one account.
        /// </summary>
        private const int MinNbrAllocations = 1;

        private const int MaxNbrAllocations = 3;

        #endregion Nbr Allocation

        /// <summary>
        /// Upper limit for the summed percentage-type allocations checked by
        /// IsTotalPercentageInvalid; a total of exactly 100 still passes.
        /// </summary>
        private static readonly decimal MaximumAllocationPercentage = 100m;
        private static readonly decimal ZeroPercentage = 0m;

        /// <summary>
        /// Account count being edited. GetCalculatedAmounts casts it to int as its loop bound,
        /// RemoveObsoleteAllocations nulls the slots above it, and PaymentAllocationsIsDirty checks
        /// only the slots within it.
        /// </summary>
        public NumberOfAllocationAccounts CurrentNumberOfAllocationAccounts { get; set; }

        /// <summary>
        /// Allocations as they stood when the screen opened, keyed 1 to 3.
        /// OnAfterInitializedController replaces this with an as-cast of parameter 0, so it becomes
        /// null if that parameter is not this dictionary type, which is why every reader checks for
        /// null.
        /// </summary>
        private IDictionary<int, UIEmployeePaymentEventAllocation> _originalAllocations =
            new Dictionary<int, UIEmployeePaymentEventAllocation>();

        /// <summary>
        /// When true, UpdateThisPaymentAllocation resets an existing non-empty allocation to 0
        /// percent; when false such an allocation keeps its values.
        /// </summary>
        public bool AfterContainerInitialized { get; set; }

        public string CardName { get; set; }

        /// <summary>
        /// Net pay being split, taken from parameter 1; in GetCalculatedAmounts the last account
        /// receives whatever of it remains.
        /// </summary>
        private decimal _netAmount;

        /// <summary>
        /// Id of the employee that UpdateCardBankingDetails loads and saves, taken from parameter
        /// 2.
        /// </summary>
        private int _employeeId;

        #region public properties

        /// <summary>
        /// Slot keys exposed for binding; the same keys index the original allocations and the
        /// employee's pay allocations.
        /// </summary>
        public int AllocationKey1
        {
            get { return Allocation1Key; }
        }

        public int AllocationKey2
        {
            get { return Allocation2Key; }
        }

        public int AllocationKey3
        {
            get { return Allocation3Key; }
        }

        public decimal MaximumPaymentAllocationPercentage
        {
            get { return MaximumAllocationPercentage; }
        }

        public decimal ZeroPercent
        {
            get { return ZeroPercentage; }
        }

        /// <summary>
        /// Set from parameter 4 during initialisation.
        /// </summary>
        public bool IsReadOnly { get; internal set; }

        #endregion public properties

        #region public methods

        /// <summary>
        /// Builds the account-count choices One, Two and Three in that order, each paired with its
        /// text localised for the current ProductProfile; a new list is built on every call.
        /// </summary>
        public List<KeyValuePair<NumberOfAllocationAccounts, string>> GetLocalisedNumberOfAllocationAccountsList()
        {
            return new List<KeyValuePair<NumberOfAllocationAccounts, string>>
            {
                new KeyValuePair<NumberOfAllocationAccounts, string>(NumberOfAllocationAccounts.One,
                    NumberOfAllocationAccounts.One.GetLocalisedText(ProductProfile)),
                new KeyValuePair<NumberOfAllocationAccounts, string>(NumberOfAllocationAccounts.Two,
                    NumberOfAllocationAccounts.Two.GetLocalisedText(ProductProfile)),
                new KeyValuePair<NumberOfAllocationAccounts, string>(NumberOfAllocationAccounts.Three,
                    NumberOfAllocationAccounts.Three.GetLocalisedText(ProductProfile))
            };
        }

        /// <summary>
        /// Same pattern for the two allocation types, Percentage first and then Amount.
        /// </summary>
        public List<KeyValuePair<AllocationType, string>> GetLocalisedAllocationTypeList()
        {
            return new List<KeyValuePair<AllocationType, string>>
            {
                new KeyValuePair<AllocationType, string>(AllocationType.Percentage,
                    AllocationType.Percentage.GetLocalisedText(ProductProfile)),
                new KeyValuePair<AllocationType, string>(AllocationType.Amount,
                    AllocationType.Amount.GetLocalisedText(ProductProfile))
            };
        }

        public IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults();
        }

        /// <summary>
        /// Update allocation parameters
        /// </summary>
        /// <param name="paymentAllocation">input a payment allocation object</param>
        /// <param name="newAllocationAmount">input the new allocation amount</param>
        /// <param name="newAllocationType">input the new allocation type</param>
        public void UpdateAllocationParameters(UIEmployeePaymentEventAllocation paymentAllocation, decimal newAllocationAmount,
            AllocationType newAllocationType)
        {
            paymentAllocation.AllocationAmount = newAllocationAmount;
            paymentAllocation.AllocationType = newAllocationType;
        }

        /// <summary>
        /// Convenient method to update the payment allocation object
        /// </summary>
        /// <param name="paymentAllocation">ui employee payment allocation object</param>
        public void UpdateThisPaymentAllocation(UIEmployeePaymentEventAllocation paymentAllocation)
        {
            if (paymentAllocation == null)
            {
                CreateNewPaymentAllocation();
                return;
            }

            // An empty allocation is only marked non-empty and keeps its amount and type; from
            // then on it counts in PaymentAllocationCollection and is written to the card by
            // UpdatePaymentAllocation instead of being removed.
            if (paymentAllocation.IsEmpty)
            {
                paymentAllocation.IsEmpty = false;
                return;
            }
            // An existing non-empty allocation is reset to 0 percent only once
            // AfterContainerInitialized is set, so calls made before that leave loaded values
            // intact.
            if (AfterContainerInitialized)
            {
                UpdateAllocationParameters(paymentAllocation, ZeroPercent, AllocationType.Percentage);
            }
        }

        /// <summary>
        /// Create new payment allocation object.
        /// </summary>
        public UIEmployeePaymentEventAllocation CreateNewPaymentAllocation()
        {
            // Gets a blank allocation from the object service and wraps it in a UI model, then
            // zeroes the entered and calculated amounts, defaults the type to percentage and marks
            // it non-empty so totals and saves include it.
            var paymentAllocationObject = ObjectService.GetNewEmployeePaymentEventAllocation();
            var model = ConstructUIModel<IEmployeePaymentEventAllocation,UIEmployeePaymentEventAllocation>
                (paymentAllocationObject);

            model.AllocationAmount = 0m;
            model.CalculatedAmount = 0m;
            model.AllocationType = AllocationType.Percentage;
            model.IsEmpty = false;

            model.SetContext(Context);
            model.SetValidator(ObjectService);

            return model;
        }

        public void RemoveObsoleteAllocations()
        {
            // Nulls the slots above the chosen count so they drop out of
            // PaymentAllocationCollection and are removed from the employee on save; Three keeps
            // all slots, and no slot is re-created here.
            if (CurrentNumberOfAllocationAccounts == NumberOfAllocationAccounts.One)
            {
                DataRecord.PaymentAllocation2 = null;
                DataRecord.PaymentAllocation3 = null;
            }
            else if (CurrentNumberOfAllocationAccounts == NumberOfAllocationAccounts.Two)
            {
                DataRecord.PaymentAllocation3 = null;
            }
        }

        public IDictionary<int, decimal> GetCalculatedAmounts()
        {
            IDictionary<int, decimal> calculatedAmounts = new Dictionary<int, decimal>();
            // Splits _netAmount across accounts 1 to N in order, where N is the int value of the
            // current count. Each account before the last takes its share, and the last takes what
            // remains. Example: a net of 1000 over two accounts with the first at 30 percent gives
            // 300 and 700; with the first as an amount of 1200 it gives 1000, capped at the
            // remainder, and 0.
            decimal amountRemaining = _netAmount;
            int allocations = (int)CurrentNumberOfAllocationAccounts;
            for (int index = 1; index <= allocations; index++)
            {
                decimal allocationAmount;
                AllocationType allocationType;
                // Only slots 1 and 2 are read. With at most three accounts, index 3 is always the
                // last and takes the remainder, so its placeholder values are never used.
                switch (index)
                {
                    case 1:
                        var paymentAllocation1 = DataRecord.PaymentAllocation1;
                        allocationAmount = paymentAllocation1.AllocationAmount;
                        allocationType = paymentAllocation1.AllocationType;
                        break;
                    case 2:
                        var paymentAllocation2 = DataRecord.PaymentAllocation2;
                        allocationAmount = paymentAllocation2.AllocationAmount;
                        allocationType = paymentAllocation2.AllocationType;
                        break;
                    default:
                        allocationAmount = 0;
                        allocationType = AllocationType.Percentage;
                        break;
                }

                decimal calculatedAmount;
                if (index == allocations)
                {
                    //Last bank account take remainder
                    calculatedAmount = amountRemaining;
                }
                else
                {
                    // A percentage is taken of the full net amount rather than of what remains, so
                    // 30 percent of 1000 is 300 whatever earlier accounts took; a fixed amount is
                    // capped at the current remainder.
                    if (allocationType == AllocationType.Percentage)
                    {
                        calculatedAmount =
                            VALNEVIK.Huxley.Utilities.RoundingUtility.Round(((_netAmount / 100) * allocationAmount), 2);
                    }
                    else
                    {
                        calculatedAmount = allocationAmount < amountRemaining ? allocationAmount : amountRemaining;
                    }
                }
                // Shares are rounded to two decimal places both when computed and when stored.
                calculatedAmounts.Add(index,
                        VALNEVIK.Huxley.Utilities.RoundingUtility.Round(calculatedAmount, 2));
                // Only a positive share reduces the remainder; a zero or negative share leaves it
                // unchanged.
                if (calculatedAmount > 0)
                {
                    amountRemaining -= calculatedAmount;
                }
            }
            return calculatedAmounts;
        }

        public void SetNumberOfAllocationAccounts()
        {
            // Resets the edited count to the one implied by the original allocations, discarding
            // any count the user chose.
            CurrentNumberOfAllocationAccounts = OriginalNumberOfAllocationAccounts();
        }

        private NumberOfAllocationAccounts OriginalNumberOfAllocationAccounts()
        {
            var numberOfAllocationAccounts = NumberOfAllocationAccounts.One;
            // Null originals, an empty dictionary or more than three entries all yield one
            // account.
            if (_originalAllocations != null && _originalAllocations.Count >= MinNbrAllocations &&
                _originalAllocations.Count <= MaxNbrAllocations)
            {
                if (_originalAllocations.Count == 1)
                {
                    numberOfAllocationAccounts = NumberOfAllocationAccounts.One;
                }
                else if (_originalAllocations.Count == 2)
                {
                    numberOfAllocationAccounts = NumberOfAllocationAccounts.Two;
                }
                else if (_originalAllocations.Count == 3)
                {
                    numberOfAllocationAccounts = NumberOfAllocationAccounts.Three;
                }
            }
            return numberOfAllocationAccounts;
        }

        public void UpdateCardBankingDetails()
        {
            // If the card service cannot be created, the method returns without saving and without
            // raising an error.
            var cardService = Context.CreateService<IIntCardService>(false);
            if (cardService == null)
            {
                return;
            }
            // The item is looked up by the employee id and must be an IEmployee; no item, or an
            // item of another type, raises ItemNotFound.
            var card = cardService.GetItemById(_employeeId) as VALNEVIK.Huxley.API.Entities.IEmployee;
            if (card == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.ItemNotFound);
            }

            // The payment method is set to SplitOrManual on every save, even when only one account
            // is used.
            card.PaymentMethod = PayMethod.SplitOrManual;

            // All three slots are processed whatever the current count; a null or empty one
            // removes that key from the employee.
            UpdatePaymentAllocation(cardService, Allocation1Key, card.PayAllocations, DataRecord.PaymentAllocation1);
            UpdatePaymentAllocation(cardService, Allocation2Key, card.PayAllocations, DataRecord.PaymentAllocation2);
            UpdatePaymentAllocation(cardService, Allocation3Key, card.PayAllocations, DataRecord.PaymentAllocation3);

            // The allocation changes above are made in place on the loaded employee's dictionary,
            // and this call is what persists them.
            cardService.UpdateItem(card);
        }

        public bool IsTotalPercentageInvalid
        {
            get
            {
                // Sums AllocationAmount over the percentage-type allocations in the non-null,
                // non-empty slots and ignores fixed amounts; a total above 100 is invalid. Slots
                // above the current count still count unless RemoveObsoleteAllocations has nulled
                // them. Example: 60 and 50 percent give 110, which is invalid; 60 percent plus an
                // amount of 500 gives 60, which is valid.
                decimal totalPercent = 0.0m;
                foreach (var pair in PaymentAllocationCollection)
                {
                    UIEmployeePaymentEventAllocation pa = pair.Value;

                    if (pa.AllocationType == AllocationType.Percentage)
                    {
                        totalPercent = totalPercent + pa.AllocationAmount;
                    }
                }

                if (totalPercent > MaximumAllocationPercentage)
                {
                    return true;
                }
                return false;
            }
        }

        public bool PaymentAllocationsIsDirty()
        {
            // A change of account count from the original is dirty on its own; otherwise only the
            // slots within the current count are checked, so edits to higher slots are ignored.
            if (CurrentNumberOfAllocationAccounts != OriginalNumberOfAllocationAccounts())
            {
                return true;
            }

            switch (CurrentNumberOfAllocationAccounts)
            {
                case NumberOfAllocationAccounts.One:
                    if (DataRecord.PaymentAllocation1.IsDirty)
                    {
                        return true;
                    }
                    break;

                case NumberOfAllocationAccounts.Two:
                    if (DataRecord.PaymentAllocation1.IsDirty || DataRecord.PaymentAllocation2.IsDirty)
                    {
                        return true;
                    }
                    break;

                case NumberOfAllocationAccounts.Three:
                    if (DataRecord.PaymentAllocation1.IsDirty || DataRecord.PaymentAllocation2.IsDirty || DataRecord.PaymentAllocation3.IsDirty)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        #endregion public methods

        #region private properties

        private UIEmployeePaymentEventAllocation OriginalPayAllocation1
        {
            get
            {
                // Returns the entry under key 1 when at least one original exists; this and the
                // next two properties expect keys 1 to Count to be present.
                if (_originalAllocations != null && _originalAllocations.Count >= 1)
                {
                    return _originalAllocations[1];
                }
                return null;
            }
        }

        private UIEmployeePaymentEventAllocation OriginalPayAllocation2
        {
            get
            {
                if (_originalAllocations != null && _originalAllocations.Count >= 2)
                {
                    return _originalAllocations[2];
                }
                return null;
            }
        }

        private UIEmployeePaymentEventAllocation OriginalPayAllocation3
        {
            get
            {
                if (_originalAllocations != null && _originalAllocations.Count >= 3)
                {
                    return _originalAllocations[3];
                }
                return null;
            }
        }

        #endregion private properties

        #region private functions

        /// <summary>
        /// This function is used to set the initial pay allocation accounts.
        /// </summary>
        private void SetInitialPayAllocations(UIEmployeePaymentEventAllocations dataRecord)
        {
            // A record slot is cloned from the original with the same key only when both exist; a
            // slot without an original keeps what the record already holds.
            if (OriginalPayAllocation1 != null && dataRecord.PaymentAllocation1 != null)
            {
                dataRecord.PaymentAllocation1.Clone(OriginalPayAllocation1);
            }
            if (OriginalPayAllocation2 != null && dataRecord.PaymentAllocation2 != null)
            {
                dataRecord.PaymentAllocation2.Clone(OriginalPayAllocation2);
            }
            if (OriginalPayAllocation3 != null && dataRecord.PaymentAllocation3 != null)
            {
                dataRecord.PaymentAllocation3.Clone(OriginalPayAllocation3);
            }

            //Reset the IsDirty flag
            if (dataRecord.PaymentAllocation1 != null)
            {
                // Clearing the dirty flags after the Clone calls means PaymentAllocationsIsDirty
                // reports only the edits the user makes afterwards.
                dataRecord.PaymentAllocation1.ResetIsDirty();
            }
            if (dataRecord.PaymentAllocation2 != null)
            {
                dataRecord.PaymentAllocation2.ResetIsDirty();
            }
            if (dataRecord.PaymentAllocation3 != null)
            {
                dataRecord.PaymentAllocation3.ResetIsDirty();
            }
        }

        private static void UpdatePaymentAllocation(IIntCardService cardService, int allocationKey,
                      IDictionary<int, IEmployeePayAllocation> cardPaymentAllocations,
                      UIEmployeePaymentEventAllocation employeePaymentEventAllocation)
        {
            // A null or empty slot removes its key from the employee's allocations; if the key is
            // absent, Remove simply returns false.
            if (employeePaymentEventAllocation == null || employeePaymentEventAllocation.IsEmpty)
            {
                cardPaymentAllocations.Remove(allocationKey);
                return;
            }

            // An existing employee allocation is overwritten in place, so the employee keeps the
            // same object; otherwise a new one is made through the card service and added under
            // the key.
            if (cardPaymentAllocations.ContainsKey(allocationKey))
            {
                CopyPaymentAllocation(employeePaymentEventAllocation, cardPaymentAllocations[allocationKey]);
            }
            else
            {
                cardPaymentAllocations.Add(allocationKey,
                    CreateCardPaymentAllocation(cardService, employeePaymentEventAllocation));
            }
        }

        private static IEmployeePayAllocation CreateCardPaymentAllocation(IIntCardService cardService,
            UIEmployeePaymentEventAllocation paymentEventAllocation)
        {
            var employeePayAllocation = cardService.GetNewEmployeePayAllocation();
            CopyPaymentAllocation(paymentEventAllocation, employeePayAllocation);
            return employeePayAllocation;
        }

        private static void CopyPaymentAllocation(UIEmployeePaymentEventAllocation source,
                                                  IEmployeePayAllocation destination)
        {
            // Copies the amount, the type and the banking fields; CalculatedAmount is not copied,
            // and destination.BankingDetails must already exist because only its fields are set.
            destination.AllocationAmount = source.AllocationAmount;
            destination.AllocationType = source.AllocationType;
            destination.BankingDetails.AccountName = source.BankingDetails.AccountName;
            destination.BankingDetails.ABAAccountNumber = source.BankingDetails.ABAAccountNumber;
            destination.BankingDetails.AccountNumber = source.BankingDetails.AccountNumber;
            destination.BankingDetails.BankNumber = source.BankingDetails.BankNumber;
            destination.BankingDetails.Detail1 = source.BankingDetails.Detail1;
            destination.BankingDetails.Detail2 = source.BankingDetails.Detail2;
            destination.BankingDetails.Detail3 = source.BankingDetails.Detail3;
        }

        private static void AddToCollection(int allocationkey, UIEmployeePaymentEventAllocation paymentAllocation,
            IDictionary<int, UIEmployeePaymentEventAllocation> paymentAllocationCollection)
        {
            // Null and empty slots are left out, so totals and saves see only the slots in use.
            if (paymentAllocation != null && !paymentAllocation.IsEmpty)
            {
                paymentAllocationCollection.Add(allocationkey, paymentAllocation);
            }
        }

        private IDictionary<int, UIEmployeePaymentEventAllocation> PaymentAllocationCollection
        {
            get
            {
                // A new dictionary is built on each access, so it always reflects the record's
                // current slots.
                var returnCollection = new Dictionary<int, UIEmployeePaymentEventAllocation>();
                AddToCollection(Allocation1Key, DataRecord.PaymentAllocation1, returnCollection);
                AddToCollection(Allocation2Key, DataRecord.PaymentAllocation2, returnCollection);
                AddToCollection(Allocation3Key, DataRecord.PaymentAllocation3, returnCollection);
                return returnCollection;
            }
        }

        #endregion private functions

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // Parameters are positional: 0 original allocations, 1 net amount, 2 employee id, 3
            // card name, 4 read-only flag. Parameters 1, 2 and 4 are hard casts and throw if they
            // hold another type; 0 and 3 use as and become null instead.
            _originalAllocations =
                EntInfo.Parameters[0] as IDictionary<int, UIEmployeePaymentEventAllocation>;

            _netAmount = ((IUIAmount)EntInfo.Parameters[1]).Value;
            _employeeId = (int)EntInfo.Parameters[2];
            CardName = EntInfo.Parameters[3] as string;
            IsReadOnly = (bool)EntInfo.Parameters[4];
        }

        protected override void OnAfterDataRecordLoaded(UIEmployeePaymentEventAllocations dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            // Both the load path and the create path seed the slots from the originals and clear
            // the dirty flags, so a new record starts from the same state as a loaded one.
            SetInitialPayAllocations(dataRecord);
        }

        protected override void OnAfterDataRecordCreated(UIEmployeePaymentEventAllocations dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);

            SetInitialPayAllocations(dataRecord);
        }
    }
}
