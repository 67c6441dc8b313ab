namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A bank deposit line taking in the undeposited money of a stored transaction of this kind.</summary>
    public interface ICashReceiptEventBankDepositFromCashReceiptLine : ICashReceiptEventBankDepositLine
    {
        int CashReceiptEventId { get; set; }
    }
}
