/*
 * Declares the screen context for applying a payment to purchases. Containers are built for a new
 * settlement against one purchase, a stored settlement, or its reversal, and saved through the
 * container process.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IApplyToPurchaseContext : IUIContext, IUIContainerProcessContext, IUIContainerContext<IApplyToPurchaseContainer>
    {
        /// <summary>
        /// The argument is the id of the purchase to settle, not of a settlement.
        /// </summary>
        IApplyToPurchaseContainer GetNewApplyToPurchaseContainerObject(int purchaseEventId);
        IApplyToPurchaseContainer GetApplyToPurchaseContainerObjectById(int id);
        /// <summary>
        /// Builds the container of a reversal of the stored settlement whose id is given.
        /// </summary>
        IApplyToPurchaseContainer GetReversalContainerObjectById(int id);
        /// <summary>The discount debits saved with the last settlement, to be printed.</summary>
        IList<IPurchaseEvent> DiscountPrintList { get; }
    }
}
