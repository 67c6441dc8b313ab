using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What the pay slips' advanced filters offer: the employees' custom lists.</summary>
    public interface IPrintPaySlipsAdvancedFiltersContainer
    {
        IEnumerable<ICustomList> CustomLists { get; }
    }
}
