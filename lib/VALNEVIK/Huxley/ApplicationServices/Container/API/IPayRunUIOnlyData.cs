using System.Collections.Generic;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What a saved pay run keeps of its screens: the employees that were ticked.</summary>
    public interface IPayRunUIOnlyData
    {
        IEnumerable<int> CheckedEmployeeIds { get; }
    }
}
