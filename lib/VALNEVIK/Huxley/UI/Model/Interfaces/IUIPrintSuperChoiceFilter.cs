namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>Which employees superannuation choice letters are made for: one employee, the employees' custom list values and identifiers, and whether inactive ones count.</summary>
    public interface IUIPrintSuperChoiceFilter
    {
        int? CardId { get; set; }
        int? InitialCardId { get; set; }
        int? CustomList1ValueId { get; set; }
        int? CustomList2ValueId { get; set; }
        int? CustomList3ValueId { get; set; }
        string Identifiers { get; set; }
        bool IncludeInactiveEmployees { get; set; }
    }
}
