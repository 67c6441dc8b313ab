using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An hourly wages line of a pay.</summary>
    public class EmployeePayHourlyWagesLine : EmployeePayLine, IEmployeePaymentTemplateHourlyWagesLine
    {
        [JsonIgnore]
        public int HourlyWagesPayrollCategoryId => PayrollCategoryId;
    }
}
