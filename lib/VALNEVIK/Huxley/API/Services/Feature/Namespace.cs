namespace VALNEVIK.Huxley.API.Services.Feature
{
}
