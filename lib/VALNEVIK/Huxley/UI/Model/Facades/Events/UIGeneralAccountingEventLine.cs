using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIGeneralAccountingEventLine : UIObject<IGeneralAccountingEventLine>
    {
        public UIGeneralAccountingEventLine()
        {
        }

        public UIGeneralAccountingEventLine(IGeneralAccountingEventLine line) : base(line)
        {
        }

        public int AccountId
        {
            get { return BusinessObject.AccountId; }
            set
            {
                BusinessObject.AccountId = value;
                OnPropertyChanged(nameof(AccountId));
            }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set
            {
                BusinessObject.Amount = value;
                OnPropertyChanged(nameof(Amount));
            }
        }

        public bool IsCredit
        {
            get { return BusinessObject.IsCredit; }
            set
            {
                BusinessObject.IsCredit = value;
                OnPropertyChanged(nameof(IsCredit));
            }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set
            {
                BusinessObject.Memo = value;
                OnPropertyChanged(nameof(Memo));
            }
        }
    }
}
