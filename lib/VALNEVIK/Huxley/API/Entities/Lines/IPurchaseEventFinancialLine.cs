/*
 * No members of its own; the freight, item, miscellaneous and professional purchase lines derive
 * from it.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseEventFinancialLine : IPurchaseLineBase
    {
    }
}
