/*
 * Holds one alert row: a card's id and name, contact and recontact dates, and notes. Unlike
 * ContactLog, both dates here are required values.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ContactAlertList : IContactAlertList
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public string CardName { get; set; }
        public DateTime ContactDate { get; set; }
        public DateTime RecontactDate { get; set; }
        public string Notes { get; set; }
    }
}
