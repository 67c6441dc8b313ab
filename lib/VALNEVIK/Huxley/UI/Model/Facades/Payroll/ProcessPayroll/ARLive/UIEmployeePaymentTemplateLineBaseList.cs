using System.ComponentModel;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The lines of the pay employee screen.</summary>
    public class UIEmployeePaymentTemplateLineBaseList : BindingList<UIEmployeePaymentTemplateLineBase>
    {
    }
}
