/*
 * Declares the close payroll year screen's container and the close action.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ICloseAPayrollYearContext : IUIContext
    {
        CloseAPayrollYearContainer GetContainerObject();
        /// <summary>
        /// Takes the new payroll year to move to.
        /// </summary>
        void CloseAPayrollYear(int newYear);
    }
}
