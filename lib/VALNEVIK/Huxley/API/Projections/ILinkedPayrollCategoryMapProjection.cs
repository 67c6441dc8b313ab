namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A leave category and an hourly wages category its leave is taken as.</summary>
    public interface ILinkedPayrollCategoryMapProjection
    {
        int ParentPayrollCategoryId { get; }
        int LinkedHourlyWagesPayrollCategoryId { get; }
    }
}
