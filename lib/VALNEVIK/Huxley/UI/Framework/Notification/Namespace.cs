namespace VALNEVIK.Huxley.UI.Framework.Notification
{
}
