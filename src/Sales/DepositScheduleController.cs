namespace VALNEVIK.Huxley.UI.Controllers.Sales;

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.Utilities;

/// <summary>
/// Controller for the Deposit Schedule special-screen.
/// </summary>
/// <remarks>
/// Accepts typed inputs from the caller: the invoice total, the invoice occurred date,
/// the existing payment schedules, the invoice due date, the total amount already paid,
/// and the invoice terms payment type.
///
/// Manages business rules that are not expressible purely as UI bindings:
/// initial deposit percentage matching against the existing schedules,
/// the Balance Due Date requirement, and
/// building the Deposit and Balance schedules from the entered values.
/// </remarks>
public class DepositScheduleController : BaseControllerBusinessObject<DepositScheduleData, UIDepositSchedule>
{
    /// <summary>
    /// Deposit percentages offered as presets. The Add-mode default of 20 must stay in this list so
    /// that the default highlights a selector.
    /// </summary>
    private static readonly int[] PresetPercents = { 10, 20, 30, 50 };

    private ISaleEventService _saleEventService;
    private IList<IInvoicePaymentSchedule> _workingSchedules;
    private decimal _invoicePaidAmount;

    private ISaleEventService SaleEventService
    {
        get { return _saleEventService ?? throw new InvalidOperationException("SaleEventService is not initialized."); }
    }

    public override DepositScheduleData GetNewItem()
    {
        return new DepositScheduleData();
    }

    public override DepositScheduleData GetDataObject()
    {
        return new DepositScheduleData();
    }

    protected override void OnAfterInitializedController()
    {
        base.OnAfterInitializedController();

        decimal invoiceTotal = EntInfo.GetParameter<decimal>(0);
        DateTime invoiceOccurredDate = EntInfo.GetParameter<DateTime>(1);
        IList<IInvoicePaymentSchedule> existingSchedules = EntInfo.GetParameter<IList<IInvoicePaymentSchedule>>(2);
        DateTime invoiceDueDate = EntInfo.GetParameter<DateTime>(3);
        // Total already paid on the invoice; BuildResultSchedules spreads it across the Deposit
        // and Balance rows.
        _invoicePaidAmount = EntInfo.GetParameter<decimal>(4);
        TermsPaymentType invoiceTermsPaymentType = EntInfo.GetParameter<TermsPaymentType>(5);

        // Work on a private copy of the supplied schedules so that the caller's schedules are not modified here.
        _saleEventService = ((IServiceCreator)Context).CreateService<ISaleEventService>(false);
        // CloneSchedules returns null for a null or empty list, and GetDepositSchedules treats
        // null as having no existing pair.
        _workingSchedules = CloneSchedules(existingSchedules, _saleEventService);

        // Suppress the property-changed notifications while the initial values are set.
        DataRecord.SuppressUIPropertyChanged = true;

        // Set the caller supplied context values first (order matters - derived properties reference these)
        DataRecord.InvoiceTotal = invoiceTotal;
        DataRecord.InvoiceOccurredDate = invoiceOccurredDate;

        // Cleared first so that a deposit due date is only present when an existing Deposit row
        // supplies one below.
        DataRecord.DepositDueDate = null;
        DataRecord.TermsPaymentType = invoiceTermsPaymentType;
        // The Balance due date defaults to the invoice due date only when the terms require it;
        // otherwise it stays null.
        DataRecord.BalanceDueDate = DataRecord.IsBalanceDueDateRequired
            ? invoiceDueDate
            : (DateTime?)null;

        // If existing schedules have the expected 2-row Deposit/Balance shape, load them
        IList<IInvoicePaymentSchedule> depositSchedules = GetDepositSchedules(_workingSchedules);
        // Indexes 0 and 1 are safe here because GetDepositSchedules only returns an ordered list
        // of exactly two rows.
        if (depositSchedules != null)
        {
            DataRecord.DepositAmount = depositSchedules[0].ReceivableAmount;
            DataRecord.DepositDueDate = depositSchedules[0].DueDate;
            DataRecord.BalanceDueDate = depositSchedules[1].DueDate;
        }

        // Match the initial deposit to a preset percentage for UI highlighting
        // If no preset matches in Edit mode, clear selection so the Custom RadioButton is highlighted instead.
        if (invoiceTotal > 0m)
        {
            if (EntInfo.Mode == EditMode.Add)
            {
                // Create mode - always force the default percentage preset selection.
                DataRecord.SelectedPreset = 20;
            }
            else if (EntInfo.Mode == EditMode.Edit)
            {
                // In Edit mode, only highlight preset selectors if the original schedule is a percentage distribution that matches.
                int? matchingPreset = MatchPresetPercent(invoiceTotal, DataRecord.DepositAmount);
                // -1 stands for "no preset", so the Custom option is highlighted when the stored
                // deposit is not one of the preset percentages.
                DataRecord.SelectedPreset = matchingPreset ?? -1;
            }
        }

        DataRecord.SuppressUIPropertyChanged = false;
    }

    /// <summary>
    /// Builds the payment schedule list that will be applied to the invoice when the form is accepted.
    /// Always produces exactly two schedules (Deposit + Balance), preserving any existing
    /// payment data on the underlying entities (e.g. ReceivedAmount, ScheduleStatus)
    /// when transitioning from an existing deposit schedule.
    /// </summary>
    public IList<IInvoicePaymentSchedule> BuildResultSchedules()
    {
        // The cloned rows are reused when they still have the Deposit/Balance shape, so their
        // ReceivedAmount and ScheduleStatus carry over; otherwise two new rows are created.
        IList<IInvoicePaymentSchedule> depositSchedules = GetDepositSchedules(_workingSchedules);
        if (depositSchedules == null)
        {
            depositSchedules = new List<IInvoicePaymentSchedule>
            {
                this.SaleEventService.GetNewPaymentSchedule(),
                this.SaleEventService.GetNewPaymentSchedule()
            };
        }

        decimal deposit = RoundingUtility.RoundLocalCurrency(DataRecord.DepositAmount);
        // The balance is taken from the already-rounded deposit, so the two always add up to the
        // invoice total. Example: a total of 100.00 with a deposit of 33.333 gives 33.33 and
        // 66.67.
        decimal balance = RoundingUtility.RoundLocalCurrency(DataRecord.InvoiceTotal - deposit);

        depositSchedules[0].InstallmentNumber = 1;
        depositSchedules[0].Description = "Deposit";
        depositSchedules[0].Type = InvoicePaymentScheduleType.Percentage;
        depositSchedules[0].ReceivableAmount = deposit;
        depositSchedules[0].DueDate = DataRecord.DepositDueDate;

        depositSchedules[1].InstallmentNumber = 2;
        depositSchedules[1].Description = "Balance";
        depositSchedules[1].Type = InvoicePaymentScheduleType.Percentage;
        depositSchedules[1].ReceivableAmount = balance;
        depositSchedules[1].DueDate = DataRecord.BalanceDueDate;

        // Runs last so that the amounts already paid are applied to the final receivable amounts.
        PaymentScheduleHelper.ReallocateFromTotalPaid(depositSchedules, _invoicePaidAmount);

        return depositSchedules;
    }

    /// <summary>
    /// Returns the existing Deposit + Balance schedule pair when the supplied schedule list
    /// matches the expected deposit-mode shape, or null when it does not.
    /// </summary>
    private static IList<IInvoicePaymentSchedule> GetDepositSchedules(IList<IInvoicePaymentSchedule> schedules)
    {
        // Any count other than two, including a null list, is not a deposit schedule, and the
        // caller falls back to new rows.
        if (schedules == null || schedules.Count != 2)
        {
            return null;
        }

        // Ordering by installment number makes the result independent of the input order; index 0
        // is always the Deposit row.
        List<IInvoicePaymentSchedule> ordered = schedules.OrderBy(s => s.InstallmentNumber).ToList();
        if (ordered.Any(s => s.Type != InvoicePaymentScheduleType.Percentage))
        {
            return null;
        }

        // Must have the expected Deposit + Balance shape
        if (!string.Equals(ordered[0].Description, "Deposit", StringComparison.Ordinal)
            || !string.Equals(ordered[1].Description, "Balance", StringComparison.Ordinal))
        {
            return null;
        }

        return ordered;
    }

    /// <summary>
    /// Deep-copies the supplied schedules into newly-allocated entities owned by the supplied service.
    /// Returns null when the source is null or empty so callers fall back to creating new schedules.
    /// </summary>
    private static IList<IInvoicePaymentSchedule> CloneSchedules(IList<IInvoicePaymentSchedule> source, ISaleEventService service)
    {
        if (source == null || source.Count == 0)
        {
            return null;
        }

        return source.Select(s =>
        {
            IInvoicePaymentSchedule clone = service.GetNewPaymentSchedule();
            clone.SaleEventId = s.SaleEventId;
            clone.InstallmentNumber = s.InstallmentNumber;
            clone.Description = s.Description;
            clone.Type = s.Type;
            clone.ReceivableAmount = s.ReceivableAmount;
            clone.ReceivedAmount = s.ReceivedAmount;
            clone.DueDate = s.DueDate;
            clone.ScheduleStatus = s.ScheduleStatus;
            return clone;
        }).ToList();
    }

    /// <summary>
    /// Returns the preset percentage whose resulting amount matches the given deposit value, or null
    /// when no preset matches.
    /// </summary>
    private static int? MatchPresetPercent(decimal invoiceTotal, decimal depositAmount)
    {
        long depositCents = ToCents(depositAmount);
        // Amounts are compared in whole cents, so 20% of 123.45 (24.69) matches a stored deposit
        // of 24.69. FirstOrDefault yields 0 when nothing matches, and that 0 becomes null below.
        int match = PresetPercents.FirstOrDefault(percent => ToCents(invoiceTotal * percent / 100m) == depositCents);

        return match > 0 ? (int?)match : (int?)null;
    }

    /// <summary>Converts a currency value to whole cents with half-away-from-zero rounding.</summary>
    private static long ToCents(decimal amount)
    {
        return (long)Math.Round(amount * 100m, 0, MidpointRounding.AwayFromZero);
    }
}
