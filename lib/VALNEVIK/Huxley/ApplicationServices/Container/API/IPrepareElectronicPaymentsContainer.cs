using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The electronic payment being prepared, the next number, the payments ticked when the screen was last used, and how its bank file is to be made.</summary>
    public interface IPrepareElectronicPaymentsContainer : IObjectContainer
    {
        ICashPaymentEvent CashPayment { get; set; }
        string CashPaymentNextEventId { get; }
        List<int> PreviouslySelectedIds { get; set; }
        bool IsReversalMode { get; set; }
        ComplianceRegion ComplianceRegion { get; set; }
        DateTime TransmissionDate { get; set; }
        DateTime DateOccurred { get; set; }
        bool SaveBankFile { get; set; }
        string FileExtension { get; set; }
    }
}
