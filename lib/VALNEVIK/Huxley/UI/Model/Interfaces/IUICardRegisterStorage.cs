using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>Where a card register's values are kept for the UI.</summary>
    public interface IUICardRegisterStorage : IUIObject<ICardRegister>
    {
        decimal Amount { get; set; }
        void InjectBusinessObject(ICardRegister register);
    }
}
