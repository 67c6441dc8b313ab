namespace VALNEVIK.Huxley.UI.Model.Facades.Offices
{
}
