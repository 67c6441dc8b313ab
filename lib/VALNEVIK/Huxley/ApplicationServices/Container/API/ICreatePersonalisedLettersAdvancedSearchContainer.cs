using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The custom lists of each card kind, named on the letters search.</summary>
    public interface ICreatePersonalisedLettersAdvancedSearchContainer
    {
        IEnumerable<ICustomList> CustomerCustomLists { get; }
        IEnumerable<ICustomList> SupplierCustomLists { get; }
        IEnumerable<ICustomList> EmployeeCustomLists { get; }
        IEnumerable<ICustomList> PersonalCustomLists { get; }
    }
}
