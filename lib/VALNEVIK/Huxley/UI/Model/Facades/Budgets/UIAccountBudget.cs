using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Model.Facades.Budgets
{
    /// <summary>
    /// An account's budget for the twelve months of a financial year. A detail account's amounts
    /// are entered; a header account's are the sums of the accounts under it.
    /// </summary>
    public class UIAccountBudget : UIAccountSummary
    {
        private const int Periods = 12;
        private readonly decimal[] _amounts = new decimal[Periods];
        private readonly bool[] _changed = new bool[Periods];
        private List<UIAccountBudget> _children = new List<UIAccountBudget>();
        private UIAccountBudgetList _list;

        public UIAccountBudget()
        {
        }

        public UIAccountBudget(IAccountsSummary summary) : base(summary)
        {
        }

        /// <summary>The financial year the amounts are for, named by the calendar year it ends in.</summary>
        public int FinancialYear { get; private set; }

        public bool UpdateRequired => _changed.Any(c => c);

        public decimal Period1
        {
            get { return GetPeriod(1); }
            set { SetPeriod(1, value); }
        }

        public decimal Period2
        {
            get { return GetPeriod(2); }
            set { SetPeriod(2, value); }
        }

        public decimal Period3
        {
            get { return GetPeriod(3); }
            set { SetPeriod(3, value); }
        }

        public decimal Period4
        {
            get { return GetPeriod(4); }
            set { SetPeriod(4, value); }
        }

        public decimal Period5
        {
            get { return GetPeriod(5); }
            set { SetPeriod(5, value); }
        }

        public decimal Period6
        {
            get { return GetPeriod(6); }
            set { SetPeriod(6, value); }
        }

        public decimal Period7
        {
            get { return GetPeriod(7); }
            set { SetPeriod(7, value); }
        }

        public decimal Period8
        {
            get { return GetPeriod(8); }
            set { SetPeriod(8, value); }
        }

        public decimal Period9
        {
            get { return GetPeriod(9); }
            set { SetPeriod(9, value); }
        }

        public decimal Period10
        {
            get { return GetPeriod(10); }
            set { SetPeriod(10, value); }
        }

        public decimal Period11
        {
            get { return GetPeriod(11); }
            set { SetPeriod(11, value); }
        }

        public decimal Period12
        {
            get { return GetPeriod(12); }
            set { SetPeriod(12, value); }
        }

        public decimal Total => Enumerable.Range(1, Periods).Sum(GetPeriod);

        /// <summary>Takes the stored budgets of the financial year's months.</summary>
        public void SetBudget(IAccountBudget[] budgets, UIAccountBudgetList list, int financialYear)
        {
            _list = list;
            FinancialYear = financialYear;
            for (var period = 1; period <= Periods; period++)
            {
                int year, month;
                MonthOf(period, out year, out month);
                _amounts[period - 1] = budgets.Where(b => b.Year == year && b.Month == month).Sum(b => b.Amount);
                _changed[period - 1] = false;
            }
        }

        /// <summary>Makes this header's amounts the sums of the accounts directly under it, and theirs of the ones under them.</summary>
        public void SetHeaderBudget(List<UIAccountBudget> children, UIAccountBudgetList list, int financialYear)
        {
            _list = list;
            _children = children;
            FinancialYear = financialYear;
        }

        public decimal GetPeriod(int period)
        {
            return IsHeaderAccount ? _children.Sum(c => c.GetPeriod(period)) : _amounts[period - 1];
        }

        public void SetPeriod(int period, decimal amount)
        {
            if (IsHeaderAccount || _amounts[period - 1] == amount)
            {
                return;
            }
            _amounts[period - 1] = amount;
            _changed[period - 1] = true;
            OnPropertyChanged("Period" + period);
            OnPropertyChanged(nameof(Total), true);
        }

        /// <summary>The months whose amounts were changed, as budgets to store, no longer changed once taken.</summary>
        public IEnumerable<IAccountBudget> GetDirtyAccountBudgets()
        {
            for (var period = 1; period <= Periods; period++)
            {
                if (!_changed[period - 1])
                {
                    continue;
                }
                _changed[period - 1] = false;
                int year, month;
                MonthOf(period, out year, out month);
                yield return new Data.AccountBudget { AccountId = Id, Year = year, Month = month, Amount = _amounts[period - 1] };
            }
        }

        /// <summary>The calendar month of a period: period 1 is the month after the last month of the year before.</summary>
        private void MonthOf(int period, out int year, out int month)
        {
            var lastMonth = Context.AccountingProperties.LastFiscalMonth;
            month = (lastMonth + period - 1) % 12 + 1;
            year = month <= lastMonth ? FinancialYear : FinancialYear - 1;
        }
    }
}
