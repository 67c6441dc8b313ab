namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>How a document is delivered or what was last done with it.</summary>
    public enum DocumentAction
    {
        None,
        Print,
        Email,
        NotSet,
        Show,
        Send = Email,
        MarkAsSent = Send,
        EmailAndShare = Email,
        SendEmail = Email,
        Printed = Print,
        DeliveredEmail = Email,
        EmailedPaySlip = Email,
        Printing = Print,
        Update = Send
    }
}
