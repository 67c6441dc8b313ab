using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>
    /// Where a batch of superannuation payments sent to the super payment service stands, by the
    /// service's code: 1 awaiting authorisation, 2 partly authorised, 3, 5 and 8 fully authorised,
    /// 9 to be checked again; 0 when the service has not answered for it.
    /// </summary>
    public class BatchPaymentStatus
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public bool IsComplete { get; set; }

        public bool IsPendingAuthorisation => Code == 1 || Code == 2;

        /// <summary>The status as the screens show it: the service's description of it, else "Not sent".</summary>
        public string GetLocalisedText(IUIProductProfile productProfile)
        {
            return Description ?? Languages.BatchPaymentStatus_NotSent;
        }
    }
}
