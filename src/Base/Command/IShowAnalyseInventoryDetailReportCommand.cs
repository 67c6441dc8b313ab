/*
 * Declares a show-UI command that is executed with one integer item id.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Base.Command
{
    public interface IShowAnalyseInventoryDetailReportCommand : UI.API.Base.IShowUICommand
    {
        void Execute(int itemId);
    }
}
