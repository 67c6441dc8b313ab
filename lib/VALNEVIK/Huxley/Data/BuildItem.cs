/*
 * A build item event with its id, event id, date, memo and lines; an Id of zero means it is
 * unsaved, and the line list starts empty.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Lines;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class BuildItem : IBuildItemEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public IList<IBuildItemEventLine> Lines { get; set; } = new List<IBuildItemEventLine>();
    }
}
