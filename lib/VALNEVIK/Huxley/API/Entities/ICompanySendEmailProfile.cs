namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The sender details the company's e-mails go out with.</summary>
    public interface ICompanySendEmailProfile
    {
        int Id { get; set; }
        string FromName { get; set; }
        string ReplyToEmail { get; set; }
        string CctoEmail { get; set; }
        ContentDelivery SendEmailOption { get; set; }
        int ChangeCtr { get; set; }
    }
}
