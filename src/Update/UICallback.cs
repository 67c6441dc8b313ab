/*
 * Shows the update notification and download dialogs for the update services. It packs the update
 * state and one extra object into an EntityInfo and presents the matching view type.
 */
using System.Collections.Generic;
using System.Linq;
using AccountRight.UpdateServices;
using AccountRight.UpdateServices.Model;
using VALNEVIK.Huxley.UI.API.Base;
using Huxley.ClientApplicationServices.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class UICallback : IUpdaterUICallback
    {
        private readonly IUIViewPresenter _uiViewPresenter;
        
        public UICallback(IUIViewPresenter uiViewPresenter)
        {
            _uiViewPresenter = uiViewPresenter;
        }

        public ProgramUpdateStatus ShowNotify(UpdateState viewModel, object updateContext)
        {
            return ShowUI(UIViewType.UpdateNotify, Convert(viewModel, updateContext));
        }

        public ProgramUpdateStatus ShowDownload(UpdateState viewModel, IDownloadManager downloadManager)
        {
            return ShowUI(UIViewType.UpdateDownload, Convert(viewModel, downloadManager));
        }

        ProgramUpdateStatus ShowUI(UIViewType uiViewType, EntityInfo entityInfo)
        {
            _uiViewPresenter.EndWorkingScreen();

            var result = _uiViewPresenter.ShowUIViewDialog(uiViewType, entityInfo);

            // A null dialog result counts as Success. Any other result must be a boxed
            // ProgramUpdateStatus, or the cast throws.
            if (result != null)
            {
                return (ProgramUpdateStatus)result;
            }

            return ProgramUpdateStatus.Success;
        }

        static EntityInfo Convert(UpdateState viewModel, params object[] additionalParameters)
        {
            // The UpdateInfo always goes first, so ShowNotify yields [UpdateInfo, updateContext]
            // and ShowDownload yields [UpdateInfo, downloadManager], the positions the notify and
            // download controllers read.
            var parameters = new List<object>{new UpdateInfo(viewModel)};

            parameters.AddRange(additionalParameters);
            
            var result = new EntityInfo(null, null, parameters.ToArray());
            
            return result;
        }
    }
}
