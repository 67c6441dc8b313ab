namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>One recipient of an online e-mail.</summary>
    public interface IEmailMessageTo
    {
        string ToEmail { get; set; }
        string ToName { get; set; }
    }
}
