using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core.Validation
{
    public enum Severity
    {
        Valid = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        Fail = Error,
        Undefined = -1
    }
}
