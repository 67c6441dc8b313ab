/*
 * Keeps the restore screen's RestoreInfo, which only ResetToDefault can replace.
 */
using VALNEVIK.Huxley.API.BusinessProcesses;

namespace VALNEVIK.Huxley.UI.Model.Facades.BackupRestore
{
    /// <summary>The restore screen's choices.</summary>
    public class UIRestore
    {
        public RestoreInfo RestoreInfo { get; private set; } = new RestoreInfo();

        /// <summary>
        /// A new instance is swapped in, so code still holding the old one keeps its old values.
        /// </summary>
        public void ResetToDefault()
        {
            RestoreInfo = new RestoreInfo();
        }
    }
}
