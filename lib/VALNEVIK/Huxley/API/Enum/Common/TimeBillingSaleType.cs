namespace VALNEVIK.Huxley.API.Enum.Common
{
    /// <summary>What a time billing sale line sells: an activity or an item.</summary>
    public enum TimeBillingSaleType
    {
        Activity,
        Item,
    }
}
