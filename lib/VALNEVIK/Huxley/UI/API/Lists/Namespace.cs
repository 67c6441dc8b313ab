namespace VALNEVIK.Huxley.UI.API.Lists
{
}
