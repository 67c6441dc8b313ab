/*
 * Wraps a PaymentScheduleFeedbackResponse for the UI. Each property reads from and writes to the
 * wrapped BusinessObject, so no value is held here, and every setter then calls OnPropertyChanged
 * with its own name.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPaymentScheduleFeedbackResponse : UIObject<PaymentScheduleFeedbackResponse>
    {
        public UIPaymentScheduleFeedbackResponse()
        {
        }

        public UIPaymentScheduleFeedbackResponse(PaymentScheduleFeedbackResponse response) : base(response)
        {
        }

        /// <summary>
        /// Null means no score was given. The setter does not check the range of a score.
        /// </summary>
        public int? EaseOfUseScore
        {
            get => BusinessObject.EaseOfUseScore;
            set { BusinessObject.EaseOfUseScore = value; OnPropertyChanged(nameof(EaseOfUseScore)); }
        }

        public int? FunctionalityScore
        {
            get => BusinessObject.FunctionalityScore;
            set { BusinessObject.FunctionalityScore = value; OnPropertyChanged(nameof(FunctionalityScore)); }
        }

        public string Comments
        {
            get => BusinessObject.Comments;
            set { BusinessObject.Comments = value; OnPropertyChanged(nameof(Comments)); }
        }
    }
}
