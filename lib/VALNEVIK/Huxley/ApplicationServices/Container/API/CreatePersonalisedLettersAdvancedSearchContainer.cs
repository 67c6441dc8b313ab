using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// Holds the custom lists for each of the four card kinds used by the advanced search; all are
    /// null until set.
    /// </summary>
    public class CreatePersonalisedLettersAdvancedSearchContainer : ICreatePersonalisedLettersAdvancedSearchContainer
    {
        public IEnumerable<ICustomList> CustomerCustomLists { get; set; }
        public IEnumerable<ICustomList> SupplierCustomLists { get; set; }
        public IEnumerable<ICustomList> EmployeeCustomLists { get; set; }
        public IEnumerable<ICustomList> PersonalCustomLists { get; set; }
    }
}
