/*
 * Maps a parent payroll category id to its linked hourly wages category id, as a settable
 * projection.
 */
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class LinkedPayrollCategoryMapProjection : ILinkedPayrollCategoryMapProjection
    {
        public int ParentPayrollCategoryId { get; set; }
        public int LinkedHourlyWagesPayrollCategoryId { get; set; }
    }
}
