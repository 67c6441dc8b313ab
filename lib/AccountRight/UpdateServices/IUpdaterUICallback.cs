using AccountRight.UpdateServices.Model;

namespace AccountRight.UpdateServices
{
    /// <summary>The screens the updater shows: the offer of an update, and its download.</summary>
    public interface IUpdaterUICallback
    {
        ProgramUpdateStatus ShowNotify(UpdateState viewModel, object updateContext);
        ProgramUpdateStatus ShowDownload(UpdateState viewModel, IDownloadManager downloadManager);
    }
}
