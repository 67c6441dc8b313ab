using System.ComponentModel;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters
{
    /// <summary>One row of an account's registers: a month, or a year's thirteenth period, with its activity and the balance after it.</summary>
    public class UIAccountRegister : INotifyPropertyChanged
    {
        private readonly UIAccountRegistersManager _manager;

        public UIAccountRegister(IUIAccountRegisterStorage storage, UIAccountRegistersManager manager)
        {
            Storage = storage;
            _manager = manager;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IUIAccountRegisterStorage Storage { get; }

        public int Year => Storage.Year;

        public int Month => Storage.Month;

        public bool IsPeriod13 => Storage.IsPeriod13;

        public bool IsDirty => Storage.IsDirty;

        /// <summary>The month's activity; a month's can be entered, a thirteenth period's is the year's total.</summary>
        public decimal Activity
        {
            get { return Storage.Activity; }
            set
            {
                var month = Storage as UIAccountRegisterBusinessObjectBasedStorage;
                if (month == null)
                {
                    return;
                }
                month.Activity = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Activity)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Balance)));
            }
        }

        public decimal Adjustment => Storage.Adjustment;

        public decimal Balance => _manager.BalanceOf(this);
    }
}
