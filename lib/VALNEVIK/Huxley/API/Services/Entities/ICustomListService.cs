using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface ICustomListService : IBusinessObjectService<VALNEVIK.Huxley.API.Entities.ICustomList>, IValidator
    {
    }
}
