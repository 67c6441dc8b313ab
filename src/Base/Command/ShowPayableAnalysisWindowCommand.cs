using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.Command;

namespace VALNEVIK.Huxley.UI.Controllers.Base.Command
{
    public class ShowPayableAnalysisWindowCommand : ShowUICommand, IShowPayableAnalysisWindowCommand
    {
        private EntityInfo _entInfo;
        public ShowPayableAnalysisWindowCommand(IUIViewPresenter presenter, IUIContext context) : base(presenter, context)
        {
        }

        #region Overrides of ShowUICommand

        public override void Execute()
        {
            // Until Execute(int) has been called, _entInfo is null.
            Presenter.ShowUIView(UIViewType.AgedPayableAnalysis, _entInfo);
        }

        #endregion

        public void Execute(int supplierId)
        {
            // The supplier id becomes the entity id, and Vendor is passed as the card-type
            // argument for the view.
            _entInfo = new EntityInfo(null, supplierId, new object[] { CardType.Vendor });
            Execute();
        }
    }
}
