/*
 * Value key naming one card's register for one month. Its fields are set only by the constructor,
 * and two keys with equal fields compare equal under struct equality.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Identifies one card's register of one calendar month.</summary>
    public struct CardRegisterKey
    {
        public CardRegisterKey(int cardId, int year, MonthsOfYear month)
        {
            CardId = cardId;
            Year = year;
            Month = month;
        }

        public int CardId { get; }
        public int Year { get; }
        public MonthsOfYear Month { get; }
    }
}
