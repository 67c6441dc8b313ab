namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's state of a cloud company file.</summary>
    public enum CompanyFileStatus
    {
        Active,
        Inactive,
        ServiceSuspensionInProgress
    }
}
