namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>What a payment is to be made of when another screen (such as the bank register) starts one.</summary>
    public interface ISpendMoneyHelperObject : ILineHelperObject
    {
        string Text01 { get; set; }
    }
}
