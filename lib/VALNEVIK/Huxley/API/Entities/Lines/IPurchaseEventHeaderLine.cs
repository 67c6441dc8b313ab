/*
 * Header line of a purchase, marked by type with no members.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseEventHeaderLine : IPurchaseLineBase
    {
    }
}
