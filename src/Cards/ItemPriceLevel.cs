/*
 * Seven price levels: a base level followed by levels A to F.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public enum ItemPriceLevel
    {
        BasePriceLevel, 
        LevelA, 
        LevelB, 
        LevelC, 
        LevelD, 
        LevelE, 
        LevelF
    }
}
