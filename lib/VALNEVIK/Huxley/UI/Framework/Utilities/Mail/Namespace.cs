namespace VALNEVIK.Huxley.UI.Framework.Utilities.Mail
{
}
