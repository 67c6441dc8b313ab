/*
 * Declares a show-UI command that is executed with one integer supplier id.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Base.Command
{
    public interface IShowPayableAnalysisWindowCommand : UI.API.Base.IShowUICommand
    {
        void Execute(int supplierId);
    }
}
