using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>Tells a list which type of business object changed.</summary>
    public interface INotificationContext
    {
        Type NotifiedType { get; }
    }
}
