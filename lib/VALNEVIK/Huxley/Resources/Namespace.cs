namespace VALNEVIK.Huxley.Resources
{
}
