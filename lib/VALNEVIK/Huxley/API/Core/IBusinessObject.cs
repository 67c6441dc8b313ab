using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>A stored business object, known by its id; IsNew until it is first saved.</summary>
    public interface IBusinessObject : IDomainObject
    {
        int Id { get; set; }
        bool IsNew { get; }
    }
}
