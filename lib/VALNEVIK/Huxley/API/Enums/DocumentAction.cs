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
        Printed,
        Send = Email,
        MarkAsSent = Send,
        EmailAndShare = Email,
        SendEmail = Email,
        DeliveredEmail = Email,
        EmailedPaySlip = Email,
        Printing = Print,
        Update = Send
    }
}
