using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The card service used inside the program's own screens.</summary>
    public interface IIntCardService : IBusinessObjectService<ICard>, IValidator, IDeletingService
    {
        IEmployeePayAllocation GetNewEmployeePayAllocation();
    }
}
