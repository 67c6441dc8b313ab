namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
}
