namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
}
