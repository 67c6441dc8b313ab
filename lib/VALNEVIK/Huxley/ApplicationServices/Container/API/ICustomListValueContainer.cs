using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The custom lists of the file and the values that can be picked from them.</summary>
    public interface ICustomListValueContainer : IObjectContainer
    {
        IEnumerable<ICustomList> CustomList { get; }
        IEnumerable<ICustomListValue> CustomListValue { get; }
    }
}
