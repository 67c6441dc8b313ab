using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the recurring transfer of money's schedule screen.</summary>
    public class TransferMoneyTemplateContext : RecurringTransactionScheduleContext
    {
        public TransferMoneyTemplateContext(IUIContext session) : base(session)
        {
        }
    }
}
