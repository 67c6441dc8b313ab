/*
 * Transaction validation codes: None at 0 and one code at 1001.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core.Validation
{
    public enum TransactionValidationCode
    {
        None = 0,
        YourLastTransaction = 1001
    }
}
