/*
 * Supplies the summary rows for the electronic payment preparation screen from the base
 * presentation controller's background work, reading its inputs from the owning
 * PrepareElectronicPaymentsController. For a new entry it converts the parent's selected payment
 * type and settles on a bank processing date. It then asks the presentation service for summaries
 * of that type and keeps those dated up to the end of that day with a non-zero amount. For an
 * existing entry it fetches the stored summary by the entity id instead.
 */
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking; // VALNEVIK.Huxley.UI.Controllers.Banking

public class PrepareElectronicPaymentsControllerView : SimplePresentationController<IPresentationService, UIPrepareElectronicPaymentSummary, IPrepareElectronicPaymentSummary>
{
    private readonly PrepareElectronicPaymentsController _parentController;
    internal PrepareElectronicPaymentsControllerView(PrepareElectronicPaymentsController parent)
        : base(parent.Context, new Type[] { typeof(ICashPaymentEvent) })
    {
        // The parent supplies the mode, payment type, loaded record and processing date, and
        // DoWork reads them each time it runs, so it sees the parent's current values.
        _parentController = parent;
    }

    protected override void DoWork(DoWorkEventArgs e)
    {
        if (_parentController.EntInfo.Mode == EditMode.NewEntity)
        {
            // Stays None when the parent's selection matches none of the cases below.
            var selectedPaymentType = ElectronicPaymentTypes.None;
            switch (_parentController.PaymentTypeSelected)
            {
                case SelectedPaymentType.DirectDebitPayment:
                    selectedPaymentType = ElectronicPaymentTypes.DirectDebitPayment;
                    break;
                case SelectedPaymentType.DirectCreditPayment:
                    selectedPaymentType = ElectronicPaymentTypes.DirectCreditPayment;
                    break;
                case SelectedPaymentType.DirectCreditCardPayment:
                    selectedPaymentType = ElectronicPaymentTypes.DirectCreditCardPayment;
                    break;
                case SelectedPaymentType.DirectDebitDebitCard:
                    selectedPaymentType = ElectronicPaymentTypes.DirectDebitDebitCard;
                    break;
            }

            // The date is chosen in this order: the loaded record's occurrence date, then a parent
            // date later than the SQL minimum (treated as unset), then today for the client.
            var bankProcessingDate = DateUtility.TodayForClient();
            if (_parentController != null && _parentController.IsDataRecordLoaded)
            {
                bankProcessingDate = ((UIBusinessEvent)(_parentController.DataRecord)).DateOccurred.Date;
            }
            else if (_parentController != null && _parentController.BankProcessingDate > (DateTime)SqlDateTime.MinValue)
            {
                bankProcessingDate = _parentController.BankProcessingDate;
            }

            var summaryList = ObjectService.GetPrepareElectronicPaymentSummary(selectedPaymentType);
            if (summaryList != null)
            {
                // Comparing against the end of the day keeps items dated at any time on the
                // processing day, and zero amounts are dropped. The query is deferred, so it runs
                // when the result is enumerated. A null from the service leaves Result unset.
                e.Result = summaryList.Where(pep => pep.Date <= bankProcessingDate.GetEndOfDay() && pep.Amount != 0);
            }
        }

        if (_parentController.EntInfo.Mode == EditMode.OpenExistingEntity)
        {
            // The id is cast to int, so the service overload taking an id is called rather than
            // the payment-type one. Modes other than these two leave Result unset.
            e.Result = ObjectService.GetPrepareElectronicPaymentSummary((int)(_parentController.EntInfo.Id));
        }
    }
}
