/*
 * Builds the payroll loading container by asking a UIContext over the company database for the
 * payroll setup status.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Reads what payroll of the company file still lacks.</summary>
    public class LoadPayrollContainerService : ILoadPayrollContainerService
    {
        private readonly CompanyFileDatabase _database;

        public LoadPayrollContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public LoadPayrollCompositeObject GetCompositeObject()
        {
            // The context is built with null as its second argument and is used only for this one
            // status read.
            var status = new UI.Model.Facades.Common.UIContext(_database, null).GetPayrollSetupStatus();
            return new LoadPayrollCompositeObject(new LoadPayrollContainer { PayrollSetupStatus = status });
        }
    }
}
