namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>One recipient of a text message and the text they get.</summary>
    public interface ISmsMessageTo
    {
        string Content { get; set; }
        string ToName { get; set; }
        string ToPhoneNumber { get; set; }
    }
}
