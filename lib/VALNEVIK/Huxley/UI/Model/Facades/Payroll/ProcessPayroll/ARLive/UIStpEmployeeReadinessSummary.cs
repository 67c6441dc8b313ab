/*
 * Holds one employee's STP readiness problem as values fixed once by the constructor. CardId ties
 * the problem to the employee's card, and Name, Description, Error and Kind are shown as given.
 */
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    public class UIStpEmployeeReadinessSummary : IUIStpReadinessSummary
    {
        public UIStpEmployeeReadinessSummary(string name, string description, string error, string kind, int cardId)
        {
            Name = name;
            Description = description;
            Error = error;
            Kind = kind;
            CardId = cardId;
        }

        public string Name { get; }
        public string Description { get; }
        public string Error { get; }
        public string Kind { get; }
        public int CardId { get; }
    }
}
