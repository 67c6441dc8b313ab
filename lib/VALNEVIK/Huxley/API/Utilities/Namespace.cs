namespace VALNEVIK.Huxley.API.Utilities
{
}
