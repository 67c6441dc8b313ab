using System.Collections.Generic;
using System.ComponentModel;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    /// <summary>
    /// The standard pay lines of every kind, as the payroll details screen lists them; a line added
    /// or removed here is added to or removed from the details' standard pay.
    /// </summary>
    public class UIEmployeePayrollDetailsLineList : BindingList<IUIObject>
    {
        private readonly List<IEmployeePayrollDetailsLineBase> _lines;

        public UIEmployeePayrollDetailsLineList(List<IEmployeePayrollDetailsLineBase> lines)
        {
            _lines = lines;
        }

        public void InvokeListChanged()
        {
            ResetBindings();
        }

        protected override void InsertItem(int index, IUIObject item)
        {
            var line = (IEmployeePayrollDetailsLineBase)item.BusinessObject;
            if (!_lines.Contains(line))
            {
                _lines.Add(line);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            _lines.Remove((IEmployeePayrollDetailsLineBase)this[index].BusinessObject);
            base.RemoveItem(index);
        }
    }
}
