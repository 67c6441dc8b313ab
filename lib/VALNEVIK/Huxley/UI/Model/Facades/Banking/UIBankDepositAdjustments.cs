/*
 * Binds the bank and deposit adjustments screen to an IBankDepositAdjustments object. Plain values
 * (the tax inclusive flag, event ids, dates, amounts and memos) pass straight through to the
 * wrapped object. Account, tax code and job choices are held here as UI objects in private fields,
 * and each setter also writes the chosen object's Id, or null, into the wrapped object, so the
 * wrapped object only ever receives ids. Every write raises a property change under the property's
 * own name, even when the value did not change.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>The bank and deposit adjustments screen: a fee paid to the expense account and an adjustment received from the income account.</summary>
    public class UIBankDepositAdjustments : UIObject<IBankDepositAdjustments>
    {
        /// <summary>
        /// These fields are the only source for the six selection getters and start null in both
        /// constructors, whatever ids the wrapped object already holds, so the getters show no
        /// choice until a screen sets them.
        /// </summary>
        private UIAccount _expenseAccount;
        private UIAccount _incomeAccount;
        private UITaxCode _feeTaxCode;
        private UITaxCode _adjustmentTaxCode;
        private UIJob _feeJob;
        private UIJob _adjustmentJob;

        public UIBankDepositAdjustments()
        {
        }

        public UIBankDepositAdjustments(IBankDepositAdjustments businessObject) : base(businessObject)
        {
        }

        /// <summary>
        /// Read-only pass-throughs from the wrapped object; nothing in this class sets them or
        /// turns them into the UI objects held above.
        /// </summary>
        public int? LastUsedExpenseAccountId => BusinessObject.LastUsedExpenseAccountId;
        public int? LastUsedIncomeAccountId => BusinessObject.LastUsedIncomeAccountId;
        public int? LastUsedExpenseTaxCodeId => BusinessObject.LastUsedExpenseTaxCodeId;
        public int? LastUsedIncomeTaxCodeId => BusinessObject.LastUsedIncomeTaxCodeId;

        public bool IsTaxInclusive
        {
            get { return BusinessObject.IsTaxInclusive; }
            set
            {
                BusinessObject.IsTaxInclusive = value;
                OnPropertyChanged(nameof(IsTaxInclusive));
            }
        }
        public string FeeEventId
        {
            get { return BusinessObject.FeeEventId; }
            set
            {
                BusinessObject.FeeEventId = value;
                OnPropertyChanged(nameof(FeeEventId));
            }
        }
        public DateTime FeeDateOccurred
        {
            get { return BusinessObject.FeeDateOccurred; }
            set
            {
                BusinessObject.FeeDateOccurred = value;
                OnPropertyChanged(nameof(FeeDateOccurred));
            }
        }
        /// <summary>
        /// Stored as given, with no sign or range check here.
        /// </summary>
        public decimal FeeAmount
        {
            get { return BusinessObject.FeeAmount; }
            set
            {
                BusinessObject.FeeAmount = value;
                OnPropertyChanged(nameof(FeeAmount));
            }
        }
        public string FeeMemo
        {
            get { return BusinessObject.FeeMemo; }
            set
            {
                BusinessObject.FeeMemo = value;
                OnPropertyChanged(nameof(FeeMemo));
            }
        }
        /// <summary>
        /// The fee side uses the expense account: its Id goes to FeeAccountId. For example,
        /// choosing an account with Id 42 stores 42, and setting null clears FeeAccountId to null.
        /// The getter returns the stored object rather than resolving FeeAccountId, so a change
        /// made directly to FeeAccountId does not show here.
        /// </summary>
        public UIAccount ExpenseAccount
        {
            get { return _expenseAccount; }
            set
            {
                _expenseAccount = value;
                BusinessObject.FeeAccountId = value?.Id;
                OnPropertyChanged(nameof(ExpenseAccount));
            }
        }
        /// <summary>
        /// Same pattern for the fee side's tax code: the object is kept here and only its Id, or
        /// null, is written to FeeTaxCodeId.
        /// </summary>
        public UITaxCode FeeTaxCode
        {
            get { return _feeTaxCode; }
            set
            {
                _feeTaxCode = value;
                BusinessObject.FeeTaxCodeId = value?.Id;
                OnPropertyChanged(nameof(FeeTaxCode));
            }
        }
        public UIJob FeeJob
        {
            get { return _feeJob; }
            set
            {
                _feeJob = value;
                BusinessObject.FeeJobId = value?.Id;
                OnPropertyChanged(nameof(FeeJob));
            }
        }
        public string AdjustmentEventId
        {
            get { return BusinessObject.AdjustmentEventId; }
            set
            {
                BusinessObject.AdjustmentEventId = value;
                OnPropertyChanged(nameof(AdjustmentEventId));
            }
        }
        public DateTime AdjustmentDateOccurred
        {
            get { return BusinessObject.AdjustmentDateOccurred; }
            set
            {
                BusinessObject.AdjustmentDateOccurred = value;
                OnPropertyChanged(nameof(AdjustmentDateOccurred));
            }
        }
        /// <summary>
        /// Stored as given, with no sign or range check here.
        /// </summary>
        public decimal AdjustmentAmount
        {
            get { return BusinessObject.AdjustmentAmount; }
            set
            {
                BusinessObject.AdjustmentAmount = value;
                OnPropertyChanged(nameof(AdjustmentAmount));
            }
        }
        public string AdjustmentMemo
        {
            get { return BusinessObject.AdjustmentMemo; }
            set
            {
                BusinessObject.AdjustmentMemo = value;
                OnPropertyChanged(nameof(AdjustmentMemo));
            }
        }
        /// <summary>
        /// Writes AdjustmentAccountId, so the adjustment side's account is the income account;
        /// setting null clears that id.
        /// </summary>
        public UIAccount IncomeAccount
        {
            get { return _incomeAccount; }
            set
            {
                _incomeAccount = value;
                BusinessObject.AdjustmentAccountId = value?.Id;
                OnPropertyChanged(nameof(IncomeAccount));
            }
        }
        /// <summary>
        /// Same pattern as the fee side: the tax code and job objects stay here and only their ids
        /// reach the adjustment fields.
        /// </summary>
        public UITaxCode AdjustmentTaxCode
        {
            get { return _adjustmentTaxCode; }
            set
            {
                _adjustmentTaxCode = value;
                BusinessObject.AdjustmentTaxCodeId = value?.Id;
                OnPropertyChanged(nameof(AdjustmentTaxCode));
            }
        }
        public UIJob AdjustmentJob
        {
            get { return _adjustmentJob; }
            set
            {
                _adjustmentJob = value;
                BusinessObject.AdjustmentJobId = value?.Id;
                OnPropertyChanged(nameof(AdjustmentJob));
            }
        }
    }
}
