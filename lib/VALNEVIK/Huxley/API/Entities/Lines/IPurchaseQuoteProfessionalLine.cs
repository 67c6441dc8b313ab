/*
 * Professional quote line with no members.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseQuoteProfessionalLine : IPurchaseQuoteFinancialLine
    {
    }
}
