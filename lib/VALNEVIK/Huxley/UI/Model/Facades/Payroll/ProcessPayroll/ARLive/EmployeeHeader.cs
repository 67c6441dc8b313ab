namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The heading of an employee's pay in the pay run.</summary>
    public class EmployeeHeader
    {
    }
}
