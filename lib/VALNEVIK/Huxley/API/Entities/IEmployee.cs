using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IEmployee : ICard
    {
        IList<IPayAllocation> PayAllocations { get; }
    }
}
