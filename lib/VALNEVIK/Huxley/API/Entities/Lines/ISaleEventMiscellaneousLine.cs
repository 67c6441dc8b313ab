/*
 * Miscellaneous sale line under the financial line, with no members.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventMiscellaneousLine : ISaleEventFinancialLine
    {
    }
}
