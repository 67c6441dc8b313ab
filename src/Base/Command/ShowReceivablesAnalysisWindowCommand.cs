/*
 * Opens the ReceivableAnalysis view for a customer. Execute(int) builds an EntityInfo from the
 * customer id tagged with CardType.Customer, and the parameterless Execute passes it to the
 * presenter.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.Command;

namespace VALNEVIK.Huxley.UI.Controllers.Base.Command
{
    public class ShowReceivablesAnalysisWindowCommand : ShowUICommand, IShowReceivablesAnalysisWindowCommand
    {
        private EntityInfo _entInfo;
        public ShowReceivablesAnalysisWindowCommand(IUIViewPresenter presenter, IUIContext context) : base(presenter, context)
        {
        }

        #region Overrides of ShowUICommand

        public override void Execute()
        {
            Presenter.ShowUIView(Huxley.UI.API.Base.UIViewType.ReceivableAnalysis, _entInfo);
        }

        #endregion

        public void Execute(int customerId)
        {
            // The card type argument is the only difference between this call and the vendor
            // command, which opens the same view type.
            _entInfo = new EntityInfo(null, customerId, new object[] { CardType.Customer });
            Execute();
        }
    }
}
