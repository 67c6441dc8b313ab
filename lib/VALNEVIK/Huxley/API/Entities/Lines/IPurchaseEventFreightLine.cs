/*
 * Empty marker that tells freight purchase lines apart by type alone.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseEventFreightLine : IPurchaseEventFinancialLine
    {
    }
}
