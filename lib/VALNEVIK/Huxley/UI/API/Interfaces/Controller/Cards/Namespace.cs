namespace VALNEVIK.Huxley.UI.API.Interfaces.Controller.Cards
{
}
