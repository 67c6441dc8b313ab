namespace VALNEVIK.Huxley.API.ComponentServices.API
{
}
