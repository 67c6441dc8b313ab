using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A transaction whose credit terms can be shown and changed.</summary>
    public interface IUICreditTerms
    {
        UICreditTerms CreditTerms { get; }
    }
}
