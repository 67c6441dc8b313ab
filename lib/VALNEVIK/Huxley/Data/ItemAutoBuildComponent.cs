/*
 * One component of an auto-build: an item id and the quantity it uses.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class ItemAutoBuildComponent : IItemAutoBuildComponent
    {
        public int ItemId { get; set; }
        public double Quantity { get; set; }
    }
}
