using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The item service used inside the program's own screens.</summary>
    public interface IIntItemService : IBusinessObjectService<IItem>, IValidator, IDeletingService
    {
        string GetItemNumberByItemId(int itemId);
        IItemAutoBuild GetNewItemAutoBuild();
    }
}
