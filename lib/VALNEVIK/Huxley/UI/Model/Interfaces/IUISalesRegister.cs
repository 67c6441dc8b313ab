namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    public interface IUISalesRegister
    {
        int Id { get; }
        string SaleType { get; }
    }
}
