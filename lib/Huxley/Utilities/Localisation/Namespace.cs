namespace Huxley.Utilities.Localisation
{
}
