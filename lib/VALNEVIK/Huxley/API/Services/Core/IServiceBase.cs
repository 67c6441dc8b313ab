using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>A service that the context creates over the open company file.</summary>
    public interface IServiceBase
    {
    }
}
