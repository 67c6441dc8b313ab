using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>One employee's pay with the pay run it belongs to.</summary>
    public class PayEmployeeTemplateContainer
    {
        public IPayRun PayRun { get; set; }
        public IEmployeePaymentTemplate EmployeePaymentTemplate { get; set; }
    }
}
