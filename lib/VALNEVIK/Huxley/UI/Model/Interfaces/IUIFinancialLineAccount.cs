namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A line whose account follows what it sells (the item's or activity's account, or the freight account).</summary>
    public interface IUIFinancialLineAccount
    {
        void SetDefaultAccount(int? accountId);
    }
}
