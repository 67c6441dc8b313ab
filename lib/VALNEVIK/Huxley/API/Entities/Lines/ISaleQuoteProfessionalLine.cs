/*
 * Sale quote professional line with no members.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleQuoteProfessionalLine : ISaleQuoteFinancialLine
    {
    }
}
