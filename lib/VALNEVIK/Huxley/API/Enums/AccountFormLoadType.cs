/*
 * How an account form loads; Normal is the only mode and the default.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum AccountFormLoadType
    {
        Normal
    }
}
