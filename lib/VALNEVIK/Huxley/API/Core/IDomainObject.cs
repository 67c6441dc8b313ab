using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>Any object of the business domain.</summary>
    public interface IDomainObject
    {
    }
}
