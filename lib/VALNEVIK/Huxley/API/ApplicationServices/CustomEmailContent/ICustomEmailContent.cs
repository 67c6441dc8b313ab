namespace VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent
{
    /// <summary>The e-mail text a user wrote for one saved sale, used instead of the default text.</summary>
    public interface ICustomEmailContent
    {
        string Subject { get; }
        string Body { get; }
    }
}
