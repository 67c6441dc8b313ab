namespace VALNEVIK.Huxley.UI.Model.Facades.ClosePayrollYear
{
    /// <summary>The close payroll year assistant's choices: the year closed, the year begun, and the pay run in progress.</summary>
    public class ICloseAPayrollYear
    {
        public int OldYear { get; set; }
        public int NewYear { get; set; }
        public int? ActivePayRunId { get; set; }
    }
}
