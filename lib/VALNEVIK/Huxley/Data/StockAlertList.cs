/*
 * One stock alert row: item number and name, on-hand and minimum levels as doubles, and the
 * IsOrder and IsBuild flags.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class StockAlertList : IStockAlertList
    {
        public int Id { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public double OnHand { get; set; }
        public double MinimumLevel { get; set; }
        public bool IsOrder { get; set; }
        public bool IsBuild { get; set; }
    }
}
