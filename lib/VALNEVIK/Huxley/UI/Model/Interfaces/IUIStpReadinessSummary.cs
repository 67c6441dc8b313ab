namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A row of the single touch payroll readiness check: what needs putting right.</summary>
    public interface IUIStpReadinessSummary
    {
        string Description { get; }
        string Error { get; }
        string Kind { get; }
    }
}
