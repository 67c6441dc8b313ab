using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>
    /// An account's activity in one month, in the account's own sign: what was posted to it in the
    /// month, and adjustments. The register amount is the two together.
    /// </summary>
    public interface IAccountRegister : IBusinessObject
    {
        int AccountId { get; set; }
        int Year { get; set; }
        int Month { get; set; }
        decimal Activity { get; set; }
        decimal Adjustment { get; set; }
        RegisterAmount Register { get; }
        RegisterPeriodAmounts Register13Period { get; }
    }
}
