/*
 * Monthly totals for one item, split by Year and Month: units and amounts purchased and sold, plus
 * cost of sales.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class ItemRegister : IItemRegister
    {
        public int Id { get; set; }
        /// <summary>
        /// True exactly while Id is still zero.
        /// </summary>
        public bool IsNew => Id == 0;
        public int ItemId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public decimal PurchaseUnits { get; set; }
        public decimal PurchaseAmount { get; set; }
        public decimal SoldUnits { get; set; }
        public decimal SoldAmount { get; set; }
        public decimal CostOfSales { get; set; }
    }
}
