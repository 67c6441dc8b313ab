namespace VALNEVIK.Huxley.UI.Resources
{
    /// <summary>The program's English text.</summary>
    public static class Languages
    {
        public static string CardDetail_SellingPrice_ItemPriceLevel_Base => "Base Selling Price";
    }
}
