/*
 * Lists sales reimbursement states as 0, 1 and 2. This type is separate from
 * Purchases.ReimburseState.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public enum ReimburseState
    {
        NoJobs,
        NoJobsTracked,
        CanReimburse,
    }
}
