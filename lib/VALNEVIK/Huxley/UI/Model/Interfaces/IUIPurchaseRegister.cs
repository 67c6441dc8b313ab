namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    public interface IUIPurchaseRegister
    {
        int Id { get; }
        string PurchaseType { get; }
    }
}
