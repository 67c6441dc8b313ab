using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public partial class PayEmployeeTemplateController
    {
        /// <summary>The warning of a line taking more leave than the employee has: a bold title, then by how many hours.</summary>
        private IEnumerable<IRichText> ConstructUnusedLeaveMessage(UnusedLeaveCalc unusedLeaveCalc)
        {
            return new IRichText[]
            {
                new RichText(Languages.PayEmployeeTemplate_LeaveOverusedTitle, true),
                new RichText(string.Format(Languages.PayEmployeeTemplate_LeaveOverused, -unusedLeaveCalc.SumBalance)),
            };
        }
    }
}
