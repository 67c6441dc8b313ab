/*
 * A card row for a report: its id, name and identifier.
 */
namespace VALNEVIK.Huxley.Presentation.API.Reporting.Reports.Cards
{
    public class RptCardSummary : IRptCardSummary
    {
        public int Id { get; set; }
        public string CardName { get; set; }
        public string Identifier { get; set; }
    }
}
