/*
 * Facade over close-payroll-year wizard data. OldYear is read-only, while NewYear writes through
 * to the wizard object and reports the change. Any int is accepted for NewYear; nothing here
 * relates it to OldYear.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ClosePayrollYear
{
    public class UICloseAPayrollYear : UIObject<ICloseAPayrollYear>
    {
        public UICloseAPayrollYear()
        {
        }

        public UICloseAPayrollYear(ICloseAPayrollYear wizardData) : base(wizardData)
        {
        }

        public int OldYear => BusinessObject.OldYear;

        public int NewYear
        {
            get { return BusinessObject.NewYear; }
            set
            {
                BusinessObject.NewYear = value;
                OnPropertyChanged(nameof(NewYear));
            }
        }
    }
}
