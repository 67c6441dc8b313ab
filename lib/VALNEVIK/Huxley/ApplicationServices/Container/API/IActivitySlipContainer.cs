using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An activity slip with its activity, saved in one process.</summary>
    public interface IActivitySlipContainer : IObjectContainer
    {
        IActivitySlip ActivitySlip { get; set; }
        IActivity Activity { get; }
        IWagesPayrollCategory WagesPayrollCategory { get; }
        string NextEventId { get; }
    }
}
