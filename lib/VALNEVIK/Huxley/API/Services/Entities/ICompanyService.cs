using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The company's information: name, address and contact details.</summary>
    public interface ICompanyService : IBusinessObjectService<ICompany>
    {
        ICompany GetCompany();
        ICompany GetCompanyById(int id);
    }
}
