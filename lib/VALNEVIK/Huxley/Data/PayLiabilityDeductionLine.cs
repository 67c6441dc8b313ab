/*
 * Deduction kind of pay liability line; it adds nothing to PayLiabilityLine except its interface.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class PayLiabilityDeductionLine : PayLiabilityLine, IPayLiabilityEventDeductionLine
    {
    }
}
