/*
 * Filter for the print advices list, holding only the payment type to show.
 */
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.Data
{
    public class PrintAdvicesFilter : IUIPrintAdvicesFilter
    {
        public PaymentTypeFilter PaymentType { get; set; }
    }
}
