namespace VALNEVIK.Huxley.UI.Model.Notifications
{
}
