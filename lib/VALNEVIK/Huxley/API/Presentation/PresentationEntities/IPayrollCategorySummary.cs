namespace VALNEVIK.Huxley.API.Presentation.PresentationEntities
{
    /// <summary>A payroll category of any kind as a list row.</summary>
    public interface IPayrollCategorySummary
    {
        string Description { get; }
    }
}
