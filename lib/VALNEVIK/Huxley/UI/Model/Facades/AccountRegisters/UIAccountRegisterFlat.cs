/*
 * Pairs the same period of two financial years for one grid row, with each year's activity
 * editable and balances read-only. Reads and writes go straight to the two UIAccountRegister
 * objects, so both must be non-null first.
 */
using System.Globalization;

namespace VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters
{
    /// <summary>One period of the last and of the current financial year side by side.</summary>
    public class UIAccountRegisterFlat
    {
        public UIAccountRegisterFlat(UIAccountRegister lastYear, UIAccountRegister thisYear)
        {
            LastYear = lastYear;
            ThisYear = thisYear;
        }

        public UIAccountRegister LastYear { get; }

        public UIAccountRegister ThisYear { get; }

        /// <summary>
        /// The label follows ThisYear only; month 3 shows as that month's name in the current
        /// culture, and GetMonthName throws outside 1 to 13.
        /// </summary>
        public string Period => ThisYear.IsPeriod13 ? "Period 13" : CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(ThisYear.Month);

        public decimal LastYearActivity
        {
            get { return LastYear.Activity; }
            set { LastYear.Activity = value; }
        }

        public decimal LastYearBalance => LastYear.Balance;

        public decimal ThisYearActivity
        {
            get { return ThisYear.Activity; }
            set { ThisYear.Activity = value; }
        }

        public decimal ThisYearBalance => ThisYear.Balance;
    }
}
