/*
 * Records one contact with a card and serves both the entity and its summary view. RecontactDate
 * is optional, and an Id of zero marks an unsaved entry.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ContactLog : IContactLog, IContactLogSummary
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int CardId { get; set; }
        public DateTime ContactDate { get; set; }
        public string Contact { get; set; }
        public string Notes { get; set; }
        public DateTime? RecontactDate { get; set; }
    }
}
