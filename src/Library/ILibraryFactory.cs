/*
 * Returns an ILibrary for the selected library and browser context; forceMyComputerLibrary
 * defaults to false.
 */
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Library;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public interface ILibraryFactory
    {
        ILibrary GetLibrary(SelectedLibrary library, ILibraryBrowserContext context, bool forceMyComputerLibrary = false);
    }
}
