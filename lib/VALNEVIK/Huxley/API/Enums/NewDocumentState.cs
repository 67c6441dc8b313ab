namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Where a document being added stands; the last four are why it cannot be added.</summary>
    public enum NewDocumentState
    {
        Ready,
        InProgress = Ready,
        EmptyFile,
        FileExceedsMaxSize,
        InvalidFileType,
        UnrecognisedFormat,
        Uploading,
        Waiting = Uploading,
        Complete,
        Completed = Complete,
        Closing,
        Error,
        Failed = Error,
        ErrorRetry,
        ToBeRemoved,
        Empty = EmptyFile,
        TooLarge = FileExceedsMaxSize,
        DocumentType = InvalidFileType
    }
}
