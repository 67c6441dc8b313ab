using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The tax tables loaded into the company file, as stored records.</summary>
    public interface IIntTaxTableService : ITaxTableService, IIntBusinessObjectService<ITaxTable>
    {
    }
}
