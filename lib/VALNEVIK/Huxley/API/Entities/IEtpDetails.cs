using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The benefit type and ETP code chosen for a pay's termination payment.</summary>
    public interface IEtpDetails
    {
        EtpBenefitType BenefitType { get; set; }

        EtpCodeType? EtpCode { get; set; }
    }
}
