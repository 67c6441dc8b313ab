namespace VALNEVIK.Huxley.API.Container
{
}
