/*
 * Lays one month out as a row across seven years. It holds seven per-year registers and routes
 * each column's get and set to the matching register's Amount, so an edit in the row reaches that
 * year's storage.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.CardRegisters
{
    /// <summary>One month of the year across seven financial years, oldest first.</summary>
    public class UICardRegisterFlat
    {
        private readonly UICardRegisterBase[] _years;

        public UICardRegisterFlat(UICardRegisterBase prevYear5, UICardRegisterBase prevYear4, UICardRegisterBase prevYear3,
            UICardRegisterBase prevYear2, UICardRegisterBase prevYear1, UICardRegisterBase currentYear, UICardRegisterBase futureYear)
        {
            // Index order is fixed: 0 is five years back, 5 is the current year and 6 is the
            // future year. Every column property relies on this order.
            _years = new[] { prevYear5, prevYear4, prevYear3, prevYear2, prevYear1, currentYear, futureYear };
        }

        /// <summary>
        /// Only the oldest register's month is read.
        /// </summary>
        public MonthsOfYear Month => _years[0].Month;

        public decimal PrevYear5 { get { return _years[0].Amount; } set { _years[0].Amount = value; } }

        public decimal PrevYear4 { get { return _years[1].Amount; } set { _years[1].Amount = value; } }

        public decimal PrevYear3 { get { return _years[2].Amount; } set { _years[2].Amount = value; } }

        public decimal PrevYear2 { get { return _years[3].Amount; } set { _years[3].Amount = value; } }

        public decimal PrevYear1 { get { return _years[4].Amount; } set { _years[4].Amount = value; } }

        public decimal CurrentYear { get { return _years[5].Amount; } set { _years[5].Amount = value; } }

        public decimal FutureYear { get { return _years[6].Amount; } set { _years[6].Amount = value; } }
    }
}
