namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The layout of a sale's lines: items sold, services, professional work or plain text.</summary>
    public enum LayoutType
    {
        Service,
        Item,
        Professional,
        Miscellaneous
    }
}
