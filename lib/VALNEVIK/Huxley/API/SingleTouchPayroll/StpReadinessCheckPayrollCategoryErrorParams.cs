/*
 * Describes one payroll category error from a readiness check, with the category id, its group
 * type, the error kind and the message.
 */
namespace VALNEVIK.Huxley.API.SingleTouchPayroll
{
    /// <summary>A readiness check error about a payroll category.</summary>
    public class StpReadinessCheckPayrollCategoryErrorParams : IStpReadinessCheckErrorParams
    {
        public int Id { get; set; }
        public string CategoryName { get; set; }
        public string PayrollCategoryGroupType { get; set; }
        public string Error { get; set; }
        public string Kind { get; set; }

        /// <summary>
        /// Id and group type are left out: CategoryName "A" with Error "B" gives "A: B"; nulls
        /// become empty text.
        /// </summary>
        public override string ToString() => CategoryName + ": " + Error;
    }
}
