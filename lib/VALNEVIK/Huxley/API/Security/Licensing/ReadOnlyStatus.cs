using System;

namespace VALNEVIK.Huxley.API.Security.Licensing
{
    /// <summary>Why a company file can only be read.</summary>
    [Flags]
    public enum ReadOnlyStatus
    {
        None = 0,
        MadeReadOnly = 1,
        ActivatedInAnotherCountry = 2
    }
}
