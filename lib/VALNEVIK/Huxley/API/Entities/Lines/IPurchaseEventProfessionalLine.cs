/*
 * Professional purchase line; the type itself is its only distinction.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseEventProfessionalLine : IPurchaseEventFinancialLine
    {
    }
}
