/*
 * Lists reimbursement states as 0, 1 and 2. This type is separate from Sales.ReimburseState.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public enum ReimburseState
	{
		NoJobs,
        NoJobsTracked,
		CanReimburse,
	}
}
