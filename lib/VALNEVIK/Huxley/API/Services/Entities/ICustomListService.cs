using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface ICustomListService : IBusinessObjectService<VALNEVIK.Huxley.API.Entities.ICustomList>, IValidator
    {
        /// <summary>The custom list of the kind at the given place (0 to 2).</summary>
        ICustomList GetCustomListByTypeIndex(CustomListType type, int index);
        /// <summary>The three custom lists of the kind, in order.</summary>
        IEnumerable<ICustomList> GetCustomListByType(CustomListType type);
    }
}
