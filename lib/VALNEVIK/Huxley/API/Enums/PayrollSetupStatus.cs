using System;

namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>What the company file still lacks before pays can be processed.</summary>
    [Flags]
    public enum PayrollSetupStatus
    {
        Complete = 0,
        NoTaxTable = 1,
        NoPaymentMethod = 2,
        NoPayRun = 4,
    }
}
