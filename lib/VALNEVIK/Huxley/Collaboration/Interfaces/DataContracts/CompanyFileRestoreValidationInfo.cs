namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer on whether a cloud company file can be replaced by a restore.</summary>
    public class CompanyFileRestoreValidationInfo
    {
        public string LoggedOnUsers { get; set; }
        public bool HasAnyAdminRole { get; set; }
        public bool IsAdminToCompanyFile { get; set; }
        public CompanyFileStatus CompanyFileStatus { get; set; }
        public bool IsCompanyFileActive { get; set; }
        public bool IsEntitlementActive { get; set; }
    }
}
