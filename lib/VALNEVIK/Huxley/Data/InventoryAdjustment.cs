/*
 * Holds an inventory adjustment event: its date, memo, optional category and lines. The line list
 * starts empty rather than null, so lines can be added at once.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class InventoryAdjustment : IInventoryAdjustmentEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public int? CategoryId { get; set; }
        public IList<IInventoryAdjustmentEventLine> Lines { get; set; } = new List<IInventoryAdjustmentEventLine>();
    }
}
