namespace VALNEVIK.Huxley.Utilities.S3
{
}
