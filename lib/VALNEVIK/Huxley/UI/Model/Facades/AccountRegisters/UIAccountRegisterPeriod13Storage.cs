/*
 * Carries a year's totals as a synthetic register row with Month 13, built in memory from values
 * the caller supplies. For account 5 with activity 1200 and adjustment 0, the row reads AccountId
 * 5, Month 13, Activity 1200. Activity and Adjustment have no setters here, so they stay as
 * passed.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters
{
    /// <summary>A financial year's totals, shown as its thirteenth period; worked out from the months, never saved.</summary>
    public class UIAccountRegisterPeriod13Storage : UIObject<IAccountRegister>, IUIAccountRegisterStorage
    {
        public const int Period13 = 13;

        public UIAccountRegisterPeriod13Storage(int accountId, int year, decimal activity, decimal adjustment)
            : base(new Data.AccountRegister { AccountId = accountId, Year = year, Month = Period13, Activity = activity, Adjustment = adjustment })
        {
        }

        public int AccountId => BusinessObject.AccountId;
        public int Year => BusinessObject.Year;
        public int Month => BusinessObject.Month;
        public bool IsPeriod13 => true;

        public decimal Activity => BusinessObject.Activity;

        public decimal Adjustment => BusinessObject.Adjustment;
    }
}
