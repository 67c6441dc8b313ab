namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>An employee offered for linking to a payroll category; a disabled one cannot be changed.</summary>
    public class UILinkedEmployee
    {
        public UILinkedEmployee(int recordId, string employeeName, string identifier, bool selected, bool disabled)
        {
            RecordId = recordId;
            EmployeeName = employeeName;
            Identifier = identifier;
            Selected = selected;
            Disabled = disabled;
        }

        public int RecordId { get; }
        public string EmployeeName { get; }
        public string Identifier { get; }
        public bool Selected { get; set; }
        public bool Disabled { get; }
    }
}
