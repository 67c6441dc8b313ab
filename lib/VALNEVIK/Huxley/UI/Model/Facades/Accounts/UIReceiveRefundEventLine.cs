/*
 * Editable view of one refund line, holding a description and an amount. Each setter writes
 * through to the business line and then raises property-changed.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    /// <summary>The line of a supplier's refund: the account credited and the amount.</summary>
    public class UIReceiveRefundEventLine : UIObject<IReceiveRefundForPurchaseEventLine>
    {
        public UIReceiveRefundEventLine()
        {
        }

        public UIReceiveRefundEventLine(IReceiveRefundForPurchaseEventLine line) : base(line)
        {
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set { BusinessObject.Description = value; OnPropertyChanged(nameof(Description)); }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount.Value; }
            // Amount is an object with a Value. Only that Value is read and written here, so the
            // same Amount object stays in place on the line.
            set { BusinessObject.Amount.Value = value; OnPropertyChanged(nameof(Amount)); }
        }
    }
}
