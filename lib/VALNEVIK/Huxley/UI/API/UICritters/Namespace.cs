namespace VALNEVIK.Huxley.UI.API.UICritters
{
}
