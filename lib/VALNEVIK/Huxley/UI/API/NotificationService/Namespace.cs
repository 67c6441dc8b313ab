namespace VALNEVIK.Huxley.UI.API.NotificationService
{
}
