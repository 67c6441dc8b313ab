namespace VALNEVIK.Huxley.API.BusinessEvents
{
}
