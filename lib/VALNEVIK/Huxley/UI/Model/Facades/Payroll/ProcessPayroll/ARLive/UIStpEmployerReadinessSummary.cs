/*
 * Holds an STP readiness problem about the employer, with values fixed by the constructor. Unlike
 * the employee and category forms, it has no name or id, only Description, Error and Kind.
 */
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    public class UIStpEmployerReadinessSummary : IUIStpReadinessSummary
    {
        public UIStpEmployerReadinessSummary(string description, string error, string kind)
        {
            Description = description;
            Error = error;
            Kind = kind;
        }

        public string Description { get; }
        public string Error { get; }
        public string Kind { get; }
    }
}
