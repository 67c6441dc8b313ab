namespace VALNEVIK.Huxley.UI.API.Handlers.Print
{
}
