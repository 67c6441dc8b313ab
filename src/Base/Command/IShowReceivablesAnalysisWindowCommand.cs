/*
 * Declares a show-UI command that is executed with one integer customer id.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Base.Command
{
    public interface IShowReceivablesAnalysisWindowCommand : UI.API.Base.IShowUICommand
    {
        void Execute(int customerId);
    }
}
