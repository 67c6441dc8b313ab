/*
 * Validation severities ranked from Valid at 0 to Error at 3, with Undefined at -1. Fail and
 * Serious equal Error, and Information equals Info.
 */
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
        Undefined = -1,
        Fail = Error,
        Serious = Error,
        Information = Info
    }
}
