namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>An amount of money shown on a screen.</summary>
    public interface IUIAmount
    {
        decimal Value { get; }
    }
}
