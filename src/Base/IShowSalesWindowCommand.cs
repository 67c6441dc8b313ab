/*
 * Declares a show-UI command that is executed with one integer sale item record id.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Base 
{
    public interface IShowSalesWindowCommand : UI.API.Base.IShowUICommand 
    {
        void Execute(int saleItemRecordId);
    }
}
