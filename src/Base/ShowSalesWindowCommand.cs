/*
 * Holds a sale item record id and, when executed with a positive id, asks the presenter's business
 * event method to show the UI view for that record in the command's context.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public class ShowSalesWindowCommand : ShowUICommand, IShowSalesWindowCommand
    {
        public int SaleItemRecordId { get; set; }

        public ShowSalesWindowCommand(IUIViewPresenter presenter, IUIContext context)
            : base(presenter, context)
        {
        }

        #region Overrides of ShowUICommand

        public override void Execute()
        {
            // Ids of zero or below mean no record, so nothing is shown.
            if (SaleItemRecordId <= 0)
            {
                return;
            }

            Presenter.BusinessEventMethod().ShowUIViewBusinessEvent(Context, SaleItemRecordId);
        }

        public void Execute(int saleItemRecordId)
        {
            SaleItemRecordId = saleItemRecordId;
            Execute();
        }

        #endregion
    }
}
