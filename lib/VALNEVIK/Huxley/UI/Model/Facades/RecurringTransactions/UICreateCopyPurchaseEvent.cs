/*
 * Purchase copy facade: the shared base, marked as taking a card.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    public class UICreateCopyPurchaseEvent : UICreateCopyBase, IUICreateCopyWithCard
    {
    }
}
