namespace VALNEVIK.Huxley.UI.API.Handlers.Text
{
}
