namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Identifies one item's register of one calendar month.</summary>
    public struct ItemRegisterKey
    {
        public ItemRegisterKey(int itemId, int year, int month)
        {
            ItemId = itemId;
            Year = year;
            Month = month;
        }

        public int ItemId { get; }
        public int Year { get; }
        public int Month { get; }
    }
}
