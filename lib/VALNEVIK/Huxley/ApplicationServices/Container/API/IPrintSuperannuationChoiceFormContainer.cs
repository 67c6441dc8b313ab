using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What the superannuation choice filters offer: the employees' custom lists.</summary>
    public interface IPrintSuperannuationChoiceFormContainer
    {
        IEnumerable<ICustomList> CustomList { get; }
    }
}
