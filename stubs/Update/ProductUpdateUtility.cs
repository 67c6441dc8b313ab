// Stand-in for the program's update server, which can't be reached here: a check for updates
// cannot be started.
using VALNEVIK.Huxley.Utilities.Update;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public class ProductUpdateUtility : IProductUpdateUtility
    {
        public bool CheckForUpdates()
        {
            return false;
        }
    }
}
