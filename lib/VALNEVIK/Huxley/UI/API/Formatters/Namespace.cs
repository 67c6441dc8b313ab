namespace VALNEVIK.Huxley.UI.API.Formatters
{
}
