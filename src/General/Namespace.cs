namespace VALNEVIK.Huxley.UI.Controllers.General
{
}
