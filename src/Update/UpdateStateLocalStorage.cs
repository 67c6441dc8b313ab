/*
 * Persists the software update state item in the user settings file named by the deferral
 * constant, through the shared user settings storage base.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    using AccountRight.UpdateServices;
    using VALNEVIK.Huxley.UI.Framework.Utilities;
    using VALNEVIK.Huxley.UI.Resources;

    public class UpdateStateLocalStorage : UserSettingsStorageBase<UpdateStateStoreItem>, ILocalStorage<UpdateStateStoreItem>
    {
        public UpdateStateLocalStorage() : base(Constants.SoftwareUpdate_Defer_UserSettingsFileName, true)
        {
        }
    }
}
