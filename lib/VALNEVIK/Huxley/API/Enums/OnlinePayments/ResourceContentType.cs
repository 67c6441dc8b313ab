/*
 * Content type of an online payments resource: text, custom or number.
 */
namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    public enum ResourceContentType
    {
        Text,
        CustomType,
        Number
    }
}
