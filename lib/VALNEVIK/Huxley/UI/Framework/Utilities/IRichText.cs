namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>A run of a message's text, shown bold or plain.</summary>
    public interface IRichText
    {
        string Text { get; }
        bool IsBold { get; }
    }
}
