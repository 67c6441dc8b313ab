namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Where a document being added stands; the last four are why it cannot be added.</summary>
    public enum NewDocumentState
    {
        Ready,
        EmptyFile,
        FileExceedsMaxSize,
        InvalidFileType,
        UnrecognisedFormat,
        Uploading,
        Waiting = Uploading,
        Complete,
        Closing,
        Error,
        ErrorRetry,
        Empty = EmptyFile,
        TooLarge = FileExceedsMaxSize,
        DocumentType = InvalidFileType
    }
}
