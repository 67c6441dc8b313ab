namespace VALNEVIK.Huxley.UI.Model.Facades.Utilities.RelatedTransactions
{
}
