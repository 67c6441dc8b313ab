/*
 * Starts an upload; it returns void, so callers cannot await completion.
 */
namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    public interface IS3UploadOrchestrator
    {
        void UploadFileToTrinityViaS3Async();
    }
}
