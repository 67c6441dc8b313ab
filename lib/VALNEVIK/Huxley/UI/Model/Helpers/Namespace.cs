namespace VALNEVIK.Huxley.UI.Model.Helpers
{
}
