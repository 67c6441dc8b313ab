/*
 * One line of a build item event: the item, optional location and job, unit count, unit cost and
 * amount.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class BuildItemLine : IBuildItemEventLine
    {
        public int ItemId { get; set; }
        public int? LocationId { get; set; }
        public decimal UnitCount { get; set; }
        public decimal UnitCost { get; set; }
        public decimal Amount { get; set; }
        public int? JobId { get; set; }
    }
}
