/*
 * Criteria for the super choice print list: card, initial card, three custom list values,
 * identifiers, and whether inactive employees are included.
 */
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.Data
{
    public class PrintSuperChoiceFilter : IUIPrintSuperChoiceFilter
    {
        public int? CardId { get; set; }
        public int? InitialCardId { get; set; }
        public int? CustomList1ValueId { get; set; }
        public int? CustomList2ValueId { get; set; }
        public int? CustomList3ValueId { get; set; }
        public string Identifiers { get; set; }
        public bool IncludeInactiveEmployees { get; set; }
    }
}
