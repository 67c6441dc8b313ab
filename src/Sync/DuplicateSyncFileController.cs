/*
 * Copies the first controller parameter into the model's proposed file name once base
 * initialization has run, and throws if no parameter was supplied.
 */
using System;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public class DuplicateSyncFileController : BaseController
    {
        public UIDuplicateSyncFile Model { get; private set; }

        public DuplicateSyncFileController()
        {
            Model = new UIDuplicateSyncFile();
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            var entInfo = EntInfo;
            
            if (entInfo.Parameters.Length == 0)
                throw new InvalidOperationException("Expected 1 EntInfo.Parameter");

            // The 'as' cast gives null instead of throwing when the first parameter is not a
            // string.
            Model.ProposedFileName = EntInfo.Parameters[0] as string;
        }
    }
}
