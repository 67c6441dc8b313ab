namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>How a request to the bank feed server went: success, an HTTP failure, or a failure of the exchange itself.</summary>
    public enum TranslatorResult
    {
        Success,
        ReturnCode400,
        ReturnCode401,
        ReturnCode403,
        ReturnCode404,
        ReturnCode500,
        CommunicationFailure,
        CdfGuidError,
        ErrorState,
        DeserialisationError
    }
}
