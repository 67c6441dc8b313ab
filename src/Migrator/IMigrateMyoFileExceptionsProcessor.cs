/*
 * Turns an exception raised during migration into a MigrateMyoFileExceptionProcessorResult. It
 * uses a default message, a message box, the migration context, portal settings, a serial number,
 * and the number of tries.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Migrator
{
    public interface IMigrateMyoFileExceptionsProcessor
    {
        MigrateMyoFileExceptionProcessorResult Process(
            System.Exception exception, string defaultErrorMessage,
            VALNEVIK.Huxley.UI.Utilities.IMessageBoxAlert messageBox,
            VALNEVIK.Huxley.UI.Model.Context.IMigrateMyoFileContext context,
            VALNEVIK.Huxley.UI.Controllers.Helpers.IValnevikPortalSettingsHelper portalSettingsHelper,
            string serialNumber, int noOfTries);
    }
}
