using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>A set of objects that one process saves together.</summary>
    public interface IObjectContainer
    {
    }
}
