namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A currency as the currency screen edits it: the local currency or a foreign one.</summary>
    public interface IUICurrencyWithFormat
    {
    }
}
