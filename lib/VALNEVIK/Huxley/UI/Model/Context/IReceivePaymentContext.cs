/*
 * Contract for the receive payment screen. It gives containers for the current, a stored, a
 * reversing, a new or a card's new payment, plus what the last save left behind.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IReceivePaymentContext : IUIContext, IUIContainerProcessContext
    {
        IReceivePaymentContainer GetContainerObject();
        IReceivePaymentContainer GetContainerObject(int receivePaymentId);
        IReceivePaymentContainer GetReversalContainerObject(int receivePaymentId);
        IReceivePaymentContainer GetNewContainerObject();
        IReceivePaymentContainer GetNewContainerObjectForCard(int cardId);
        /// <summary>The sales (finance charges and discounts) made by the last save, to be printed.</summary>
        IEnumerable<int> ListOfSaleEventToPrint { get; }
        void ClearListofSaleEventToPrintId();
        int? SavedReceivePaymentId { get; }
        /// <summary>
        /// Returns cached business objects of one type keyed by int; T must be a class implementing
        /// IBusinessObject.
        /// </summary>
        IDictionary<int, T> GetCachedItemMap<T>() where T : class, IBusinessObject;
    }
}
