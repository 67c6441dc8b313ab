using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>The employees offered for linking to a payroll category, and the ids of those chosen.</summary>
    public class UILinkedEmployeeList
    {
        public List<UILinkedEmployee> LinkedEmployees { get; set; } = new List<UILinkedEmployee>();
        public ReadOnlyCollection<int> SelectedEmployeeIds { get; set; } = new List<int>().AsReadOnly();
    }
}
