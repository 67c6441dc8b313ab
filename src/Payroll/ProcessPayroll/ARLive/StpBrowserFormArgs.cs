/*
 * Holds an optional Cfid together with a required pay run id.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class StpBrowserFormArgs
    {
        public Guid? Cfid { get; set; }

        public Guid PayRunId { get; set; }
    }
}
