/*
 * Contract for the prepare electronic payments screen. It hands out containers for the current, a
 * stored, a reversing or a new cash payment. It turns selected rows into payment lines and sends a
 * payment event for online processing.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The prepare electronic payments screen's session.</summary>
    public interface IPrepareElectronicPaymentsContext : IUIContext, IUIContainerProcessContext
    {
        IPrepareElectronicPaymentsContainer GetContainerObject();
        IPrepareElectronicPaymentsContainer GetContainerObject(int cashPaymentId);
        IPrepareElectronicPaymentsContainer GetReversalContainerObject(int cashPaymentId);
        IPrepareElectronicPaymentsContainer GetNewContainerObject();
        /// <summary>
        /// Each tuple carries an ElectronicPaymentTypes value, two ints and a decimal amount. The
        /// result holds one electronic payment line for each int key.
        /// </summary>
        IDictionary<int, ICashPaymentEventElectronicPaymentLine> GetNewLinesBySelectedIds(List<Tuple<ElectronicPaymentTypes, int, int, decimal>> selected);
        void StoreSelectedRowsToCompanyProperty(string selectedIds);
        /// <summary>The bank file the last save made; null when it made none.</summary>
        byte[] BankFileBuffer { get; }
        /// <summary>
        /// Takes an access token with separate bank and system processing dates, and returns a
        /// PurplePayResponse.
        /// </summary>
        PurplePayResponse OnlineProcess(string accessToken, ICashPaymentEvent paymentEvent, DateTime bankProcessingDate, DateTime systemProcessingDate);
    }
}
