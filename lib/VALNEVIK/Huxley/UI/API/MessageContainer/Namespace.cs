namespace VALNEVIK.Huxley.UI.API.MessageContainer
{
}
