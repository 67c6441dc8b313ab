namespace VALNEVIK.Huxley.API.ValueObjects.Rules
{
}
