/*
 * A list type of UIEmployeePaymentEvent wrappers over payment events. It has an empty constructor
 * and one that takes the payments; building the items is left to UIEntityList.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll
{
    public class UIEmployeePaymentEventList : UIEntityList<UIEmployeePaymentEvent, IEmployeePaymentEvent>
    {
        public UIEmployeePaymentEventList()
        {
        }

        public UIEmployeePaymentEventList(IEnumerable<IEmployeePaymentEvent> payments) : base(payments)
        {
        }
    }
}
