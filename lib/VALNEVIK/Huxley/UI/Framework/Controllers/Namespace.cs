namespace VALNEVIK.Huxley.UI.Framework.Controllers
{
}
