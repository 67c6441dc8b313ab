/*
 * Miscellaneous purchase line, a memberless subtype of the financial line.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseEventMiscellaneousLine : IPurchaseEventFinancialLine
    {
    }
}
