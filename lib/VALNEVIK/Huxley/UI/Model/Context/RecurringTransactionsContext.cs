using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the recurring transactions list; its container is read afresh from the file each time.</summary>
    public class RecurringTransactionsContext : UIContext, IUIContainerContext<IRecurringTransactionsContainer>
    {
        public RecurringTransactionsContext(IUIContext session) : base(session)
        {
        }

        public IRecurringTransactionsContainer GetContainerObject()
        {
            return new RecurringTransactionsContainer { ScheduleList = CreateService<IPresentationService>().GetRecurringTransactions() };
        }

        public void ResetContainer()
        {
        }
    }
}
