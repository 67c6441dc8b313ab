namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A user's answer to the payment schedule feedback questions: two ratings and comments.</summary>
    public class PaymentScheduleFeedbackResponse
    {
        public int? EaseOfUseScore { get; set; }
        public int? FunctionalityScore { get; set; }
        public string Comments { get; set; }
    }
}
