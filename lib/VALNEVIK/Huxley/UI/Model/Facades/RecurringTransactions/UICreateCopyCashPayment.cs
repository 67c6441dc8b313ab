/*
 * Cash payment copy facade: the shared base, marked as taking a card.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    public class UICreateCopyCashPayment : UICreateCopyBase, IUICreateCopyWithCard
    {
    }
}
