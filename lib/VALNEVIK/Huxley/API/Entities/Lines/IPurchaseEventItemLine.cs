/*
 * Item purchase line that adds nothing beyond the financial line base.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseEventItemLine : IPurchaseEventFinancialLine
    {
    }
}
