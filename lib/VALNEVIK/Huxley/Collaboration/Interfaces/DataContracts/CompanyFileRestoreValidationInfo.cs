using System.Collections.Generic;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer on whether a cloud company file can be replaced by a restore.</summary>
    public class CompanyFileRestoreValidationInfo
    {
        public IList<string> LoggedOnUsers { get; set; }
    }
}
