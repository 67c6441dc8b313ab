/*
 * Collects a cash payment event with its next event id, previously selected ids, reversal mode,
 * compliance region, transmission and occurrence dates, and bank file save options with a file
 * extension.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PrepareElectronicPaymentsContainer : IPrepareElectronicPaymentsContainer
    {
        public ICashPaymentEvent CashPayment { get; set; }
        public string CashPaymentNextEventId { get; set; }
        /// <summary>
        /// Initialised empty, so it is never null unless a caller assigns null.
        /// </summary>
        public List<int> PreviouslySelectedIds { get; set; } = new List<int>();
        public bool IsReversalMode { get; set; }
        public ComplianceRegion ComplianceRegion { get; set; }
        /// <summary>
        /// Both dates default to DateTime.MinValue until set.
        /// </summary>
        public DateTime TransmissionDate { get; set; }
        public DateTime DateOccurred { get; set; }
        public bool SaveBankFile { get; set; }
        public string FileExtension { get; set; }
    }
}
