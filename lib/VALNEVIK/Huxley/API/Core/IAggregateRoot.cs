using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>A business object that is saved and read as a whole through its service.</summary>
    public interface IAggregateRoot : IBusinessObject
    {
    }
}
