namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The kind of transaction the bank register's entry line records.</summary>
    public enum BankRegisterType
    {
        SpendMoney,
        ReceiveMoney,
        Sale,
        Purchase,
        PayBill,
        ReceivePayment
    }
}
