namespace VALNEVIK.Huxley.Utilities.S3.Models
{
}
