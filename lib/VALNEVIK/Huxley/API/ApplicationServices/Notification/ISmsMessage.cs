namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>A text message as the online notification service sends it.</summary>
    public interface ISmsMessage
    {
        string FromName { get; set; }
        ISmsMessageTo[] To { get; set; }
    }
}
