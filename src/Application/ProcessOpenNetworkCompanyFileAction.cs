/*
 * Outcomes of processing the opening of a network company file.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public enum ProcessOpenNetworkCompanyFileAction
    {
        None,
        OpenLogin,
        ClientRequiresUpgrade,
        ServerRequiresUpgrade
    }
}
