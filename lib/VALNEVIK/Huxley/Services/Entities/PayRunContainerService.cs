using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The pay run saved in the payroll settings while it is being processed.</summary>
    public class PayRunContainerService : IPayRunContainerService
    {
        private readonly CompanyFileDatabase _database;

        public PayRunContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public PayRunStatus GetPayRunStatus()
        {
            return new PayRunStatus { SavedPayRunDocumentId = new PayrollSettingsService(_database).GetPayrollSettings().ActivePayRunId };
        }

        /// <summary>The declaration is made to the payroll reporting server.</summary>
        public IEnumerable<IValidationResult> DeclareStpPayRun(DeclareStpPayRunContainer container)
        {
            return SingleTouchPayrollReportingServer.Declare(container.AuthToken, container.PayrunId, container.DeclarerName, container.UserRole);
        }
    }
}
