namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>The online services the program signs in to.</summary>
    public enum OAuthResource
    {
        CompanyFile,
        BankFeed,
        MSuperService,
        MSuperAuthorisationService,
        CompanyFileService = CompanyFile
    }
}
