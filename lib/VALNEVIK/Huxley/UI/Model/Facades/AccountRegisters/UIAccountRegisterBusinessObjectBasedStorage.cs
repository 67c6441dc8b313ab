/*
 * Wraps one stored account register row as register storage for a month. The getters read the row
 * directly. Only Activity can be written; its setter updates the row and then raises a change for
 * Activity. IsPeriod13 is always false here, which sets a stored month apart from the computed
 * thirteenth period.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters
{
    /// <summary>A month's figures kept in the account's register of that month.</summary>
    public class UIAccountRegisterBusinessObjectBasedStorage : UIObject<IAccountRegister>, IUIAccountRegisterStorage
    {
        public UIAccountRegisterBusinessObjectBasedStorage(IAccountRegister register) : base(register)
        {
        }

        public int AccountId => BusinessObject.AccountId;
        public int Year => BusinessObject.Year;
        public int Month => BusinessObject.Month;
        public bool IsPeriod13 => false;

        public decimal Activity
        {
            get { return BusinessObject.Activity; }
            set { BusinessObject.Activity = value; OnPropertyChanged(nameof(Activity)); }
        }

        public decimal Adjustment => BusinessObject.Adjustment;
    }
}
