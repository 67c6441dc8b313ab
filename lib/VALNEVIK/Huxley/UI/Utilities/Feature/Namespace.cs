namespace VALNEVIK.Huxley.UI.Utilities.Feature
{
}
