using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The tax tables loaded into the company file.</summary>
    public interface IIntTaxTableService : IIntBusinessObjectService<ITaxTable>
    {
        List<ITaxTable> GetAllFilteredAndRemappedTaxTables();
    }
}
