/*
 * General accounting copy facade: the shared base as is, with no card interface.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    public class UICreateCopyGeneralAccounting : UICreateCopyBase
    {
    }
}
