/*
 * Result of an employee benefits backfill: the count of employees backfilled.
 */
namespace VALNEVIK.Huxley.API.Services.Flare
{
    public interface IEmployeeBenefitsBackfillResult
    {
        int EmployeesBackfilled { get; }
    }
}
