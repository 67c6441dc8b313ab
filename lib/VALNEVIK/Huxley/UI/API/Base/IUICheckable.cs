namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A row the user can tick in a list.</summary>
    public interface IUICheckable
    {
        bool Checked { get; set; }
        bool ReadOnly { get; set; }
    }
}
