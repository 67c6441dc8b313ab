/*
 * Supplies the edit screen for one employment classification on top of the root-entity base
 * controller, adding only the service the base class uses when the record is deleted.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class EmploymentClassificationController : BaseControllerRootEntity<IIntEmploymentClassificationService, IEmploymentClassification, UIEmploymentClassification>
    {
        protected override IDeletingService GetDeletingService()
        {
            return EmploymentClassificationService;
        }

        private IEmploymentClassificationService EmploymentClassificationService
        {
            // A new service is requested from the context on each read, because nothing is cached
            // in a field here.
            get { return Context.CreateService<IEmploymentClassificationService>(false); }
        }
    }
}
