namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>How far the online service has got in preparing a company file to be downloaded.</summary>
    public enum CompanyFileDownloadStatus
    {
        Preparing,
        Ready,
        Failed
    }
}
