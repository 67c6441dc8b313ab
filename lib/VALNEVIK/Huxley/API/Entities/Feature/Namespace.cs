namespace VALNEVIK.Huxley.API.Entities.Feature
{
}
