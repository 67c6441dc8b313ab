namespace VALNEVIK.Huxley.API.ProductProfile
{
}
