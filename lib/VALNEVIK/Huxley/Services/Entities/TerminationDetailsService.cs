/*
 * Stores termination details with the plain behaviour of StoreService.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Employees' termination details, kept in the company file.</summary>
    public class TerminationDetailsService : StoreService<ITerminationDetails, TerminationDetails>
    {
        public TerminationDetailsService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
