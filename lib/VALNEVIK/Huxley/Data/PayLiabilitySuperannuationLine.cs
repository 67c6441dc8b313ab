/*
 * Superannuation kind of pay liability line, adding only a CardId.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class PayLiabilitySuperannuationLine : PayLiabilityLine, IPayLiabilityEventSuperannuationLine
    {
        public int CardId { get; set; }
    }
}
