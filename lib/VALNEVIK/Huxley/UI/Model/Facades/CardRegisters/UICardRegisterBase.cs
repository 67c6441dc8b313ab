/*
 * Year and month come from the storage's record, and Amount reads and writes through the storage.
 * Successor stays null until SetSuccessor is called.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.CardRegisters
{
    /// <summary>One month of a card's history, chained to the following month.</summary>
    public class UICardRegisterBase
    {
        public UICardRegisterBase(IUIContext context, IUICardRegisterStorage storage)
        {
            Storage = storage;
            // The context is handed to the storage during construction, so the storage must be
            // non-null when the register is created.
            storage.SetContext(context);
        }

        public IUICardRegisterStorage Storage { get; }

        public UICardRegisterBase Successor { get; private set; }

        public int Year => Storage.BusinessObject.Year;

        public MonthsOfYear Month => Storage.BusinessObject.Month;

        public decimal Amount
        {
            get { return Storage.Amount; }
            set { Storage.Amount = value; }
        }

        public void SetSuccessor(UICardRegisterBase successor)
        {
            Successor = successor;
        }
    }
}
