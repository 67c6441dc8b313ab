/*
 * Pairs an ETP benefit type with an ETP code; EtpCode is nullable, so the code may be absent.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Data
{
    public class EtpDetails : IEtpDetails
    {
        public EtpBenefitType BenefitType { get; set; }

        public EtpCodeType? EtpCode { get; set; }
    }
}
