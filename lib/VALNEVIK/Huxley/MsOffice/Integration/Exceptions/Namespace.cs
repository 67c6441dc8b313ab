namespace VALNEVIK.Huxley.MsOffice.Integration.Exceptions
{
}
