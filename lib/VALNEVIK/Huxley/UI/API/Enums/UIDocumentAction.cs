namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>How a document is delivered or where it stands, as shown on screens; the first five match DocumentAction.</summary>
    public enum UIDocumentAction
    {
        None,
        Print,
        Email,
        NotSet,
        Show,
        EmailPdf,
        ToPrint,
        Open,
        DoNotSend,
        Cancelled,
        Off
    }
}
