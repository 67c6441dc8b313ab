/*
 * Backs a UI record that enters a bank fee and a deposit adjustment together against one account,
 * on top of the generic base controller. When a record is created, OnAfterDataRecordCreated fills
 * defaults from last-used account and tax-code ids and from the calling form's two parameters,
 * builds date-stamped references, and copies the fee and adjustment fields into the _fees and
 * _adjustments snapshots. At save, SetContainerWithObjectsToProcess compares the record with those
 * snapshots to decide which section the business object validates, and adds local validation
 * results. After a successful process the created ids are copied out, and after a successful save
 * ResetData runs.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Entities.RelationCollections;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
    using VALNEVIK.Huxley.UI.Model.Facades.Banking;
    using VALNEVIK.Huxley.UI.Model.Facades.Events;
    using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    [CLSCompliant(false)]
    public class BankingAndDepositAdjustmentController
        : BaseControllerHelper<
            IBankDepositAdjustmentsService,
            IBankDepositAdjustments,
            UIBankDepositAdjustmentsList,
            UIBankDepositAdjustments>
    {
        /// <summary>
        /// Fee fields as they stood once creation defaults were applied; SetDefaultFeeTaxCode can
        /// later update its TaxCode, and HaveFeeValuesChanged compares the live record against it.
        /// </summary>
        private BankDepositsUIValues _fees;
        private BankDepositsUIValues _adjustments;
        /// <summary>
        /// Cached by the Account getter, and overwritten by OnAfterDataRecordCreated when the
        /// parameters carry a reconcile header or a cash receipt event.
        /// </summary>
        private UIAccount _account;
        private DateTime _dateOccurred;
        /// <summary>
        /// Filled lazily by DefaultUndepositedFundsAccount and reused after that.
        /// </summary>
        private UIAccount _defaultUndepositedFunds;
        public new BankDepositAdjustmentsContext Context => (BankDepositAdjustmentsContext)base.Context;

        #region Functions to compare fields before save.
        /// <summary>
        /// Holds one section's comparable values. AccountId and JobId stay 0 and TaxCode stays null
        /// when the related object was absent, because the struct fields keep their defaults.
        /// </summary>
        private struct BankDepositsUIValues
        {
            public string EventId;

            public decimal Amount;

            public int AccountId;

            public string Memo;

            public string TaxCode;

            public int JobId;

            public DateTime EventDate;
        }

        /// <summary>
        /// Copies the fee section; the income account, fee job and fee tax code feed their id and
        /// code fields only when they are present.
        /// </summary>
        private static BankDepositsUIValues GetFeeValues(UIBankDepositAdjustments adj)
        {
            var old = new BankDepositsUIValues();
            if (adj.IncomeAccount != null)
            {
                old.AccountId = adj.IncomeAccount.Id;
            }
            old.Amount = adj.FeeAmount;
            old.EventId = adj.FeeEventId;
            if (adj.FeeJob != null)
            {
                old.JobId = adj.FeeJob.Id;
            }
            old.Memo = adj.FeeMemo;
            if (adj.FeeTaxCode != null)
            {
                old.TaxCode = adj.FeeTaxCode.Code;
            }
            old.EventDate = adj.FeeDateOccurred;

            return old;
        }

        /// <summary>
        /// Works like GetFeeValues but for the adjustment section, reading the expense account,
        /// adjustment job and adjustment tax code.
        /// </summary>
        private static BankDepositsUIValues GetAdjustemntValues(UIBankDepositAdjustments adj)
        {
            var old = new BankDepositsUIValues ();
            if (adj.ExpenseAccount != null)
            {
                old.AccountId = adj.ExpenseAccount.Id;
            }
            old.Amount = adj.AdjustmentAmount;
            old.EventId = adj.AdjustmentEventId;
            if (adj.AdjustmentJob != null)
            {
                old.JobId = adj.AdjustmentJob.Id;
            }
            old.Memo = adj.AdjustmentMemo;
            if (adj.AdjustmentTaxCode != null)
            {
                old.TaxCode = adj.AdjustmentTaxCode.Code;
            }
            old.EventDate = adj.AdjustmentDateOccurred;

            return old;
        }

        /// <summary>
        /// Returns true when the adjustment section differs from the _adjustments snapshot, which
        /// tells the business object to validate that section. A null expense account, job or tax
        /// code is skipped rather than compared, so clearing one of them alone does not count as a
        /// change. Example: a snapshot amount of 0 and an entered amount of 50 gives true at the
        /// amount check at the latest.
        /// </summary>
        private bool HaveAdjustmentValuesChanged(UIBankDepositAdjustments adj)
        {
            // A zero amount means nothing was entered for the adjustment, so the result is false
            // whatever the other fields hold.
            if (adj.AdjustmentAmount == 0)
            {
                return false;
            }

            if (adj.ExpenseAccount != null)
            {
                if (adj.ExpenseAccount.Id != _adjustments.AccountId)
                {
                    return true;
                }
            }

            if (adj.AdjustmentAmount != _adjustments.Amount)
            {
                return true;
            }

            if (adj.AdjustmentDateOccurred != _adjustments.EventDate)
            {
                return true;
            }

            if (adj.AdjustmentEventId != _adjustments.EventId)
            {
                return true;
            }

            if (adj.AdjustmentJob != null)
            {
                if (adj.AdjustmentJob.Id != _adjustments.JobId)
                {
                    return true;
                }
            }

            if (adj.AdjustmentMemo != _adjustments.Memo)
            {
                return true;
            }

            if (adj.AdjustmentTaxCode != null)
            {
                if (_adjustments.TaxCode != adj.AdjustmentTaxCode.Code)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors HaveAdjustmentValuesChanged for the fee section against _fees, with the same
        /// zero-amount rule and the same skipping of null account, job and tax code.
        /// </summary>
        private bool HaveFeeValuesChanged(UIBankDepositAdjustments fees)
        {
            if (fees.FeeAmount == 0)
            {
                return false;
            }

            if (fees.IncomeAccount != null)
            {
                if (fees.IncomeAccount.Id != _fees.AccountId)
                {
                    return true;
                }
            }

            if (fees.FeeAmount != _fees.Amount)
            {
                return true;
            }

            if (fees.FeeDateOccurred != _fees.EventDate)
            {
                return true;
            }

            if (fees.FeeEventId != _fees.EventId)
            {
                return true;
            }

            if (fees.FeeJob != null)
            {
                if (fees.FeeJob.Id != _fees.JobId)
                {
                    return true;
                }
            }

            if (fees.FeeMemo != _fees.Memo)
            {
                return true;
            }

            if (fees.FeeTaxCode != null)
            {
                if (_fees.TaxCode != fees.FeeTaxCode.Code)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region EntityInterface

        /// <summary>
        /// Resolves the account once and caches it. With exactly two parameters, a reconcile header
        /// in second place supplies its account, and any other second parameter falls back to the
        /// default undeposited funds account. With null parameters or a different count the result
        /// stays null, and the getter tries again on the next call.
        /// </summary>
        public UIAccount Account
        {
            get
            {
                if (_account == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count<object>() == 2)
                        {
                            if (EntInfo.Parameters[1] is UIReconcileAccountsHeader)
                            {
                                var header = (UIReconcileAccountsHeader)EntInfo.Parameters[1];
                                _account = header.Account;
                            }
                            else
                            {
                                _account = DefaultUndepositedFundsAccount;
                            }
                        }
                    }
                }
                return _account;
            }
        }

        public DateTime DateOccurred
        {
            get
            {
                return _dateOccurred;
            }
    }

        /// <summary>
        /// The first of exactly two parameters names the form that opened this one; any other shape
        /// of parameters yields UIViewType.None.
        /// </summary>
        public UIViewType CallingFormType
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count<object>() == 2)
                    {
                        if (EntInfo.Parameters[0] is UIViewType)
                        {
                            return (UIViewType)EntInfo.Parameters[0];
                        }
                    }
                }

                return UIViewType.None;
            }
        }

        #endregion
        #region BaseClass helpers

        /// <summary>
        /// Defaults are applied in this order: tax-inclusive, both sections flagged for validation,
        /// today's date for both sections, last-used accounts and tax code, then the calling
        /// parameters, which may replace the dates, then references built from the final dates, and
        /// last the snapshots. Taking the snapshots at the end keeps these defaults from being
        /// counted as user changes by the change checks.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIBankDepositAdjustments dataRecord)
        {
            dataRecord.IsTaxInclusive = true;
            //Remember to Call Validation
            dataRecord.BusinessObject.ValidateAdjustmentSection = true;
            dataRecord.BusinessObject.ValidateFeesSection = true;
            dataRecord.FeeDateOccurred = DateUtility.TodayForClient();
            dataRecord.AdjustmentDateOccurred = DateUtility.TodayForClient();

            // The adjustment tax code is restored from the last-used income tax code id here, but
            // only when at least one last-used account id is also set.
            if (dataRecord.LastUsedExpenseAccountId.HasValue || dataRecord.LastUsedIncomeAccountId.HasValue)
            {
                if (dataRecord.LastUsedExpenseAccountId.HasValue)
                {
                    IAccount account;

                    Context.TryGetReferenceObject<IAccount, IAccountService>(dataRecord.LastUsedExpenseAccountId.Value, out account);
                    dataRecord.ExpenseAccount = ConstructUIModel<IAccount, UIAccount>(account);
                    SetupUIModel(dataRecord.ExpenseAccount);
                }

                if (dataRecord.LastUsedIncomeAccountId.HasValue)
                {
                    IAccount account;

                    Context.TryGetReferenceObject<IAccount, IAccountService>(dataRecord.LastUsedIncomeAccountId.Value, out account);
                    dataRecord.IncomeAccount = ConstructUIModel<IAccount, UIAccount>(account);
                    SetupUIModel(dataRecord.IncomeAccount);
                }

                if (dataRecord.LastUsedIncomeTaxCodeId.HasValue)
                {
                    ITaxCode taxCode;

                    Context.TryGetReferenceObject<ITaxCode, ITaxCodeService>(dataRecord.LastUsedIncomeTaxCodeId.Value, out taxCode);
                    dataRecord.AdjustmentTaxCode = ConstructUIModel<ITaxCode, UITaxCode>(taxCode);
                    SetupUIModel(dataRecord.AdjustmentTaxCode);
                }
            }

            // A reconcile header sets both dates to its bank statement date; a cash receipt event
            // selects the default undeposited funds account and uses the receipt's date for both
            // sections.
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Count<object>() == 2)
                {
                    if (EntInfo.Parameters[1] is UIReconcileAccountsHeader)
                    {
                        var header = (UIReconcileAccountsHeader)EntInfo.Parameters[1];
                        _account = header.Account;
                        dataRecord.FeeDateOccurred = header.BankStatementDate.Value;
                        dataRecord.AdjustmentDateOccurred = header.BankStatementDate.Value;
                    }
                    else if (EntInfo.Parameters[1] is UICashReceiptEvent)
                    {
                        var cre = (UICashReceiptEvent)EntInfo.Parameters[1];
                        _account = DefaultUndepositedFundsAccount;
                        dataRecord.FeeDateOccurred = cre.DateOccurred;
                        dataRecord.AdjustmentDateOccurred = cre.DateOccurred;
                    }
                }
            }

            // Each reference is a localized prefix followed by GetDateSuffix of that section's
            // final date, so a date taken from the parameters is reflected in the reference.
            dataRecord.FeeEventId = Languages.BankandDepositAdjustments_FeeReferencePrefix + GetDateSuffix(dataRecord.FeeDateOccurred);
            dataRecord.AdjustmentEventId = Languages.BankandDepositAdjustments_AdjustmentReferencePrefix + GetDateSuffix(dataRecord.AdjustmentDateOccurred);

            _fees = GetFeeValues(DataRecord);
            _adjustments = GetAdjustemntValues(DataRecord);
        }

        /// <summary>
        /// Looks up last-used tax codes: the expense id fills the fee tax code and the income id
        /// fills the adjustment tax code. Unlike OnAfterDataRecordCreated, it does not call
        /// SetupUIModel on them and does not touch the snapshots. A code set here therefore differs
        /// from a null snapshot code until SetDefaultFeeTaxCode or SetDefaultAdjustTaxCode copies
        /// it in.
        /// </summary>
        public void SetLastUsedTaxCodes()
        {
            if (DataRecord.LastUsedExpenseTaxCodeId.HasValue || DataRecord.LastUsedIncomeTaxCodeId.HasValue)
            {
                if (DataRecord.LastUsedExpenseTaxCodeId.HasValue)
                {
                    ITaxCode taxCode;

                    Context.TryGetReferenceObject<ITaxCode, ITaxCodeService>(DataRecord.LastUsedExpenseTaxCodeId.Value, out taxCode);
                    DataRecord.FeeTaxCode = ConstructUIModel<ITaxCode, UITaxCode>(taxCode);
                }

                if (DataRecord.LastUsedIncomeTaxCodeId.HasValue)
                {
                    ITaxCode taxCode;

                    Context.TryGetReferenceObject<ITaxCode, ITaxCodeService>(DataRecord.LastUsedIncomeTaxCodeId.Value, out taxCode);
                    DataRecord.AdjustmentTaxCode = ConstructUIModel<ITaxCode, UITaxCode>(taxCode);
                }
            }
        }

        /// <summary>
        /// Asks the context for a new container keyed by the resolved Account's id and returns only
        /// its adjustment object, so Account must be non-null by this point.
        /// </summary>
        public override IBankDepositAdjustments GetNewItem()
        {
            var newItem = Context.GetNewContainerObjectByAccountId(Account.Id);
            return newItem.BankDepositAdjustment;
        }

        /// <summary>
        /// Base save handling runs first, then ResetData.
        /// </summary>
        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            ResetData();
        }

        /// <summary>
        /// Fills the container once per save. It stops for containers that are not adjustment
        /// containers, for containers that already hold an adjustment, and for records that cannot
        /// be saved. Otherwise it attaches the business object, sets its fee text, and sets each
        /// section's validation flag from the change checks, so an untouched or zero-amount section
        /// is not validated.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            var paymentContainer = container as IBankDepositAdjustmentsContainer;
            if (paymentContainer == null)
            {
                return;
            }

            if (paymentContainer.BankDepositAdjustment != null)
            {
                return;
            }

            if (!DataRecord.CanPerformSave)
            {
                return;
            }

            paymentContainer.BankDepositAdjustment = DataRecord.BusinessObject;
            paymentContainer.BankDepositAdjustment.FeeText01 = GetFeeText();
            paymentContainer.BankDepositAdjustment.ValidateFeesSection = HaveFeeValuesChanged(DataRecord);
            paymentContainer.BankDepositAdjustment.ValidateAdjustmentSection = HaveAdjustmentValuesChanged(DataRecord);

            //Call BC Validation
            if (DataRecord is IUIValidatableLocal local)
            {
                results.AddRange(local.ValidationResultsLocal());
            }
        }

        /// <summary>
        /// Ids read from the processed container after a successful process; they stay null until
        /// then.
        /// </summary>
        public int? LastCreatedFeeCPEId{ get; internal set; }

        public int? LastCreatedAdjustmentCREId { get; internal set; }

        protected override void OnProcessContainerSuccess()
        {
            // The ids are copied from the container before the base success handler runs.
            var container = ((BankDepositAdjustmentsContext)Context).GetContainerObject();
            if (container != null && container.BankDepositAdjustment != null)
            {
                LastCreatedFeeCPEId = container.BankDepositAdjustment.FeeCPEId;
                LastCreatedAdjustmentCREId = container.BankDepositAdjustment.AdjustmentCREId;
            }

            base.OnProcessContainerSuccess();
        }

        /// <summary>
        /// Builds the fee text as "PAYMENT " plus the fee reference. The text is cut to 12
        /// characters for Nigeria and to 18 otherwise, and it is upper-cased only when cut. Because
        /// the prefix takes 8 characters, 10 reference characters fit outside Nigeria and only 4
        /// fit in Nigeria.
        /// </summary>
        private string GetFeeText()
        {
            var text = "PAYMENT " + DataRecord.FeeEventId;
            if (ComplianceRegion == ComplianceRegion.Nigeria)
            {
                if (text.Length > 12)
                {
                    text = text.Substring(0, 12).ToUpper();
                }
            }
            else
            {
                if (text.Length > 18)
                {
                    text = text.Substring(0, 18).ToUpper();
                }
            }

            return text;
        }

        /// <summary>
        /// Pairs a date component's text with its position in the short date pattern, so the parts
        /// can be sorted into display order.
        /// </summary>
        private struct DateParts
        {
            public int Index;

            public string Value;
        }

        /// <summary>
        /// Builds a six-digit suffix from the date, in the order that day, month and year appear in
        /// the current UI culture's short date pattern. Day and month are zero-padded to two
        /// digits, and a four-digit year keeps its last two digits. Example: day 7, month 4, year
        /// 2031 with pattern dd/MM/yyyy gives indexes 0, 3 and 6 and the suffix 070431; with
        /// M/d/yyyy the suffix is 040731. Any exception leaves the suffix empty.
        /// </summary>
        private static String GetDateSuffix(DateTime d)
        {
            var suffix = string.Empty;

            try
            {
                var info = CultureInfo.CurrentUICulture.DateTimeFormat;

                var parts = new DateParts[]
                                {
                                    new DateParts { Value = d.Day.ToString() },
                                    new DateParts { Value = d.Month.ToString() },
                                    new DateParts { Value = d.Year.ToString() },
                                };

                // IndexOf returns -1 when the lower-cased pattern has no "d", and that sorts the
                // day part first.
                parts[0].Index = info.ShortDatePattern.ToLower().IndexOf("d");
                if (parts[0].Value.Length < 2)
                {
                    parts[0].Value = "0" + parts[0].Value;
                }

                parts[1].Index = info.ShortDatePattern.ToLower().IndexOf("m");
                if (parts[1].Value.Length < 2)
                {
                    parts[1].Value = "0" + parts[1].Value;
                }

                parts[2].Index = info.ShortDatePattern.ToLower().IndexOf("y");
                if (parts[2].Value.Length > 2)
                {
                    parts[2].Value = parts[2].Value.Substring(2, 2);
                }

                // OrderBy is stable, so parts with equal indexes, which happens only when both are
                // -1, keep the day, month, year order.
                var ordered = parts.OrderBy(x => x.Index).ToList();
                suffix = ordered[0].Value + ordered[1].Value + ordered[2].Value;
            }
            catch (Exception)
            {
            }

            return suffix;
        }
        #endregion

        #region Default functions
        /// <summary>
        /// Returns the account's own tax code when it has a tax code id that the context resolves,
        /// and null otherwise. The account a must not be null.
        /// </summary>
        public UITaxCode GetDefaultTaxCode(UIAccount a)
        {
            if (a.BusinessObject.TaxCodeId.HasValue)
            {
                ITaxCode taxCode;
                if (Context.TryGetReferenceObject<ITaxCode, ITaxCodeService>((int)a.BusinessObject.TaxCodeId, out taxCode))
                {
                    return new UITaxCode(taxCode);
                }
            }

            return null;
        }

        #endregion Default functions

        /// <summary>
        /// Each of these preference flags is false when CompanyPreferences is null.
        /// </summary>
        public bool TransactionsCantBeChanged => CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions;

        public bool GroupMoneyWithUndepositedFunds => CompanyPreferences != null && CompanyPreferences.GroupUndepositedFunds;

        public bool UseCategoryTracking => CompanyPreferences != null && CompanyPreferences.TrackCategories;

        public bool ShowCurrency => CompanyPreferences != null && CompanyPreferences.UseMultiCurrency;

        /// <summary>
        /// True only for the setting that forbids saving transactions without category tracking.
        /// </summary>
        public bool RequiredCategory => CompanyPreferences != null
                && CompanyPreferences.RequireCategory == PreferencesUseCategoryTrackingAction.NotAllowSavingTransactionsWithoutCategoryTracking;

        /// <summary>
        /// Resolves the undeposited funds default once and caches it; First throws when the
        /// context's default accounts contain no entry of that setting type.
        /// </summary>
        public UIAccount DefaultUndepositedFundsAccount
        {
            get
            {
                if (_defaultUndepositedFunds == null)
                {
                    var general = Context.DefaultAccounts.First(x => x.SettingType == DefaultAccountSettingType.UndepositedFunds);
                    Context.TryGetReferenceObject<IAccount, IAccountService>((int)general.AccountId, out var account);
                    _defaultUndepositedFunds = new UIAccount(account);
                    SetupUIModel(_defaultUndepositedFunds);
                }

                return _defaultUndepositedFunds;
            }
        }

        /// <summary>
        /// Updates only the snapshot's tax code, so a code applied as a default is not later
        /// counted as a fee change; a null fee tax code leaves the snapshot as it is.
        /// </summary>
        public void SetDefaultFeeTaxCode()
        {
            if (DataRecord.FeeTaxCode != null)
            {
                _fees.TaxCode = DataRecord.FeeTaxCode.Code;
            }
        }

        /// <summary>
        /// Does the same for the adjustment snapshot, copying the current adjustment tax code when
        /// one is set.
        /// </summary>
        public void SetDefaultAdjustTaxCode()
        {
            if (DataRecord.AdjustmentTaxCode != null)
            {
                _adjustments.TaxCode = DataRecord.AdjustmentTaxCode.Code;
            }
        }
    }
}
