/*
 * Settings for sending data to an accountant: the action and the information required, file names,
 * SelectedFY, a reporting month range, the Is13Period flag, an optional linked accountant card,
 * and an e-mail address and subject.
 */
using VALNEVIK.Huxley.API.Services.SendToAccountant;

namespace VALNEVIK.Huxley.Data
{
    public class SendToAccountantSettings : ISendToAccountantSettings
    {
        public SendToAccountantAction Action { get; set; }
        public SendToAccountantOption InformationRequired { get; set; }
        public string MyeFileName { get; set; }
        public string ZipFileName { get; set; }
        public int SelectedFY { get; set; }
        public int StartReportingMonth { get; set; }
        public int EndReportingMonth { get; set; }
        public bool Is13Period { get; set; }
        public int? LinkAccountantCardId { get; set; }
        public bool IsBasGenerated { get; set; }
        public string EmailAddress { get; set; }
        public string Subject { get; set; }
    }
}
