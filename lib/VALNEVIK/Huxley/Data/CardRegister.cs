/*
 * Records an amount for one card in one month of one year. An Id of zero marks an unsaved entry.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class CardRegister : ICardRegister
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int CardId { get; set; }
        public int Year { get; set; }
        public MonthsOfYear Month { get; set; }
        public decimal Amount { get; set; }
    }
}
