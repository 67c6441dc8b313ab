namespace VALNEVIK.Huxley.UI.Model.Facades.Misc
{
}
