namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>Where, and with what password, files for an e-mail may be uploaded to the online file store.</summary>
    public interface IFileUploadCredential
    {
        string Path { get; }
        string UploadPassword { get; }
    }
}
