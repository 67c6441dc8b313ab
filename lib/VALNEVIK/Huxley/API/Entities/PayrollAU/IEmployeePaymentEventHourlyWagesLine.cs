namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An hourly wages line of a recorded pay: the same record as the hourly line of the pay it was made from.</summary>
    public interface IEmployeePaymentEventHourlyWagesLine : IEmployeePaymentTemplateHourlyWagesLine
    {
    }
}
