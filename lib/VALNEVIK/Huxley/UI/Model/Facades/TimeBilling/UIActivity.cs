/*
 * Presents a time billing activity for editing, writing plain fields through to the wrapped
 * IActivity with a change notice for each. The income account and sold tax code are kept as ids on
 * the record. Each is turned into a facade through the context on first read and then cached, and
 * setting one replaces the cache and the id together. The activity also carries current-year and
 * previous-year register lists filled from a detail container, plus a chosen history year with its
 * registers.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIActivity : UIEntity<IActivity>
    {
        /// <summary>
        /// Cached facades for the two linked records; null means not yet loaded or not found.
        /// </summary>
        private UIAccount _incomeAccount;
        private UITaxCode _soldTaxCode;

        public UIActivity()
        {
        }

        public UIActivity(IActivity activity) : base(activity)
        {
        }

        public string ActivityId
        {
            get { return BusinessObject.Identifier; }
            set { BusinessObject.Identifier = value; OnPropertyChanged(nameof(ActivityId)); }
        }

        public bool IsChargeable
        {
            get { return BusinessObject.IsChargeable; }
            set { BusinessObject.IsChargeable = value; OnPropertyChanged(nameof(IsChargeable)); }
        }

        public string ActivityName
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(ActivityName)); }
        }

        public ActivityUnit UnitType
        {
            get { return BusinessObject.UnitType; }
            set { BusinessObject.UnitType = value; OnPropertyChanged(nameof(UnitType)); }
        }

        public decimal Rate
        {
            get { return BusinessObject.Rate; }
            set { BusinessObject.Rate = value; OnPropertyChanged(nameof(Rate)); }
        }

        public string Description => BusinessObject.Description;

        public bool UseDescription => BusinessObject.UseDescription;

        /// <summary>The account the activity's sales go to, read from the company file on first use.</summary>
        public UIAccount IncomeAccount
        {
            get
            {
                IAccount account;
                // Loads only when nothing is cached, the record has an id, a context is set and
                // the context finds the record; otherwise it returns the cached value, which may
                // be null. Because a found value stays cached, a later direct change to
                // IncomeAccountId on the record does not change what this returns.
                if (_incomeAccount == null && BusinessObject.IncomeAccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.IncomeAccountId.Value, out account))
                {
                    _incomeAccount = new UIAccount(account);
                }
                return _incomeAccount;
            }
            set
            {
                _incomeAccount = value;
                // Null clears the id, so the next read has nothing to load and returns null.
                BusinessObject.IncomeAccountId = value?.Id;
                OnPropertyChanged(nameof(IncomeAccount));
            }
        }

        /// <summary>The tax code of the activity's sales, read from the company file on first use.</summary>
        public UITaxCode SoldTaxCode
        {
            get
            {
                ITaxCode taxCode;
                // Same lazy load as IncomeAccount, but keyed on SoldTaxCodeId.
                if (_soldTaxCode == null && BusinessObject.SoldTaxCodeId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.SoldTaxCodeId.Value, out taxCode))
                {
                    _soldTaxCode = new UITaxCode(taxCode);
                }
                return _soldTaxCode;
            }
            set
            {
                _soldTaxCode = value;
                BusinessObject.SoldTaxCodeId = value?.Id;
                OnPropertyChanged(nameof(SoldTaxCode));
            }
        }

        public UITimeBillingTaskRegistersList TimeBillingTaskRegistersList { get; } = new UITimeBillingTaskRegistersList();

        public int HistoryYear { get; private set; }

        public UITimeBillingTaskRegisters HistoryRegisters { get; private set; }

        /// <summary>Shows the current and previous year registers that the container holds.</summary>
        public void SetupTimeBillingTaskRegisterList(IActivityDetailContainer container)
        {
            // Cleared first, so a null container leaves an empty list rather than old registers.
            TimeBillingTaskRegistersList.Clear();
            if (container == null)
            {
                return;
            }
            // The current year is added first and the previous year second, so index 0 holds the
            // current year and index 1 the previous year.
            TimeBillingTaskRegistersList.Add(ConstructTimeBillingTaskRegisters(container.CurrentYearTimeBillingTaskRegisters));
            TimeBillingTaskRegistersList.Add(ConstructTimeBillingTaskRegisters(container.PreviousYearTimeBillingTaskRegisters));
        }

        public UITimeBillingTaskRegisters ConstructTimeBillingTaskRegisters(ITimeBillingTaskRegisters registers)
        {
            var uiRegisters = new UITimeBillingTaskRegisters(registers);
            // Each register facade gets the context the activity has at the time of the call,
            // which is null if none is set yet.
            uiRegisters.SetContext(Context);
            return uiRegisters;
        }

        public void SetHistoryYear(int year, UITimeBillingTaskRegisters registers)
        {
            // Stores the year and registers with no change notice, so bound views see them only
            // when they next read.
            HistoryYear = year;
            HistoryRegisters = registers;
        }
    }
}
