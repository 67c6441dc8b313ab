/*
 * Exposes the root path of the file library.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public interface ILibraryPathHelper
    {
        string LibraryRoot { get; }
    }
}
