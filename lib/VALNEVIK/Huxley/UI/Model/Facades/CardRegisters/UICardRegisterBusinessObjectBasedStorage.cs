/*
 * Keeps a register's amount directly on the wrapped card register record and notifies bindings
 * when it changes. InjectBusinessObject replaces the record the amount is read from and written
 * to.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.CardRegisters
{
    /// <summary>Keeps a card register's values in the register record itself.</summary>
    public class UICardRegisterBusinessObjectBasedStorage : UIObject<ICardRegister>, IUICardRegisterStorage
    {
        public UICardRegisterBusinessObjectBasedStorage(ICardRegister register) : base(register)
        {
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set { BusinessObject.Amount = value; OnPropertyChanged(nameof(Amount)); }
        }

        public void InjectBusinessObject(ICardRegister register)
        {
            // From now on, Amount reads and writes go to the new record.
            BusinessObject = register;
        }
    }
}
