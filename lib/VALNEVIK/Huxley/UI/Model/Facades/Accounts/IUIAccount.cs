/*
 * Lets code handle any account wrapper by its Id alone.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public interface IUIAccount
    {
        int Id { get; }
    }
}
