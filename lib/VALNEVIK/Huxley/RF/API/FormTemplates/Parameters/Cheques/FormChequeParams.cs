using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Cheques
{
    /// <summary>A cheque to print: the payment, the account it is drawn on and the layout.</summary>
    public class FormChequeParams : FormPrintingParams
    {
        public int? AccountId { get; set; }
        public ChequeLayout Layout { get; set; }
    }
}
