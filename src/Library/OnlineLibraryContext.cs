/*
 * Tells OnlineLibrary whether to list cloud files live or fall back to cached info.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class OnlineLibraryContext : ILibraryContext
    {
        public OnlineLibraryContext(bool isLoggedIntoCloud)
        {
            IsLoggedIntoCloud = isLoggedIntoCloud;
        }

        public bool IsLoggedIntoCloud { get; private set; }
    }
}
