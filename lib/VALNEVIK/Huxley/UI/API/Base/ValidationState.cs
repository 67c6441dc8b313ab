/*
 * Bit flags for a combined validation status. Valid is zero, so it means that no flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    [Flags]
    public enum ValidationState
    {
        Valid = 0,
        Invalid = 1,
        Warning = 2,
        Info = 4
    }
}
