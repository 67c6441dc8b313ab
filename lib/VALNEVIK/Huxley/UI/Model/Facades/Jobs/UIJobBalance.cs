/*
 * Wraps one account's balance for a job. AccountName is read-only. OpeningBalance writes straight
 * to the wrapped record and raises a change notice so bound views refresh.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJobBalance : UIEntity<IJobBalance>
    {
        public UIJobBalance()
        {
        }

        public UIJobBalance(IJobBalance balance) : base(balance)
        {
        }

        public string AccountName => BusinessObject.AccountName;

        public decimal OpeningBalance
        {
            get { return BusinessObject.OpeningBalance; }
            set
            {
                BusinessObject.OpeningBalance = value;
                OnPropertyChanged(nameof(OpeningBalance));
            }
        }
    }
}
