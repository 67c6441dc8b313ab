/*
 * Integer constants 9001 to 9004 for the e-mail rate limiting refusals: general, individual,
 * company and product key. Because they are const, their values are copied into callers at compile
 * time.
 */
namespace VALNEVIK.Huxley.API.Core.Validation
{
    /// <summary>Codes of the online notification queue's refusals.</summary>
    public static class ValidationCodeValues
    {
        public const int EmailRateLimitingRestrictionError = 9001;
        public const int EmailRateLimitingIndividualRestrictionError = 9002;
        public const int EmailRateLimitingCompanyRestrictionError = 9003;
        public const int EmailRateLimitingProductKeyRestrictionError = 9004;
    }
}
