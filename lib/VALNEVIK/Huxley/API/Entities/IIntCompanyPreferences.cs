namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The company's preferences, every one of them changeable.</summary>
    public interface IIntCompanyPreferences : ICompanyPreferences
    {
        bool ConfirmOnline { get; set; }
        bool WarnDuplicateInvoice { get; set; }
        bool UseTimesheets { get; set; }
        bool IsOnlineEmail { get; set; }
        int? DefaultSendEmailProfileId { get; set; }
        ICompanySendEmailProfile DefaultSendEmailProfile { get; set; }
    }
}
