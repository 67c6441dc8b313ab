using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.DTO
{
    /// <summary>The remittance advices asked for: the kind of payment and the form they print on.</summary>
    public class PrintAdvicesFilterDTO
    {
        public PaymentTypeFilter PaymentType { get; set; }
        public string FormTemplateName { get; set; }
    }
}
