/*
 * Sale order item line with no members, sitting under the order financial line.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleOrderItemLine : ISaleOrderFinancialLine
    {
    }
}
