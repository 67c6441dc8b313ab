/*
 * Holds every choice made for one send: the action, the information, the financial year and
 * reporting months, the file names, the linked accountant card and the email details.
 */
namespace VALNEVIK.Huxley.API.Services.SendToAccountant
{
    /// <summary>What is sent to the accountant, for which period, and how.</summary>
    public interface ISendToAccountantSettings
    {
        SendToAccountantAction Action { get; set; }
        SendToAccountantOption InformationRequired { get; set; }
        string MyeFileName { get; set; }
        string ZipFileName { get; set; }
        int SelectedFY { get; set; }
        int StartReportingMonth { get; set; }
        int EndReportingMonth { get; set; }
        bool Is13Period { get; set; }
        /// <summary>
        /// Nullable, so no linked card is a valid state; convert it to an int before passing it to
        /// SendToAccountant.
        /// </summary>
        int? LinkAccountantCardId { get; set; }
        bool IsBasGenerated { get; set; }
        string EmailAddress { get; set; }
        string Subject { get; set; }
    }
}
