namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>What a receipt is to be made of when another screen (such as bank feed matching) starts one.</summary>
    public interface IReceiveMoneyHelperObject : ILineHelperObject
    {
    }
}
