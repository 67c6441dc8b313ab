/*
 * Reads a company property by the KnownCompanyProperty enum or by name and writes one back. This
 * sits on top of the generic contract for boolean properties.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>The named settings of the company file.</summary>
    public interface ICompanyPropertyService : IBusinessObjectService<ICompanyPropertyBool>
    {
        ICompanyPropertyBool GetProperty(KnownCompanyProperty property);
        ICompanyPropertyBool GetPropertyByName(string name);
        void UpdateProperty(ICompanyPropertyBool property);
    }
}
