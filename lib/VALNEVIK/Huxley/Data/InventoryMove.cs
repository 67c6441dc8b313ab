/*
 * Holds an inventory move event: its date, memo and the lines that shift item unit counts by
 * location.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class InventoryMove : IInventoryMoveEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime InventoryDateOccurred { get; set; }
        public string Memo { get; set; }

        /// <summary>
        /// The base event view reads its date from InventoryDateOccurred, so both names always give
        /// the same value.
        /// </summary>
        DateTime IBusinessEventBase.DateOccurred => InventoryDateOccurred;
        public IList<IInventoryMoveEventLine> Lines { get; set; } = new List<IInventoryMoveEventLine>();
    }
}
