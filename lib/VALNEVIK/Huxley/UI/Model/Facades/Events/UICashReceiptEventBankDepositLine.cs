using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A line of a bank deposit, taking in the undeposited money of one transaction.</summary>
    public class UICashReceiptEventBankDepositLine : UICashReceiptEventLine
    {
        public UICashReceiptEventBankDepositLine(ICashReceiptEventLineBase line) : base(line)
        {
        }

        public int? OriginalEventId => (BusinessObject as ICashReceiptEventBankDepositLine)?.OriginalEventId;
    }
}
