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
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using System.ComponentModel;

/// <summary>
/// Immutable result of Validate. BlockingMessage is never null; an empty string means nothing
/// blocks the form.
/// </summary>
public sealed class PaymentScheduleValidationState
{
    public PaymentScheduleValidationState(
        bool isTotalAllocatedValid,
        bool canAddRow,
        string? blockingMessage)
    {
        this.IsTotalAllocatedValid = isTotalAllocatedValid;
        this.CanAddRow = canAddRow;
        this.BlockingMessage = blockingMessage ?? string.Empty;
    }

    public bool IsTotalAllocatedValid { get; }
    public bool CanAddRow { get; }
    public string BlockingMessage { get; }
}

/// <summary>
/// Controller for the Payment Schedule edit special-screen.
/// </summary>
/// <remarks>
/// Accepts typed inputs from the caller: the existing schedules, the invoice total,
/// the invoice occurred date, the invoice due date, the total amount paid so far,
/// and the invoice terms payment type.
///
/// Manages the business rules that are not expressible purely as UI bindings:
/// preset selector application and avoidance of re-entrant preset toggling.
/// </remarks>
public class PaymentScheduleEditController : BaseControllerBusinessObject<PaymentScheduleEditData, UIPaymentScheduleList>
{
    private const int MinimumScheduleCount = 2;

    private ISaleEventService _saleEventService;
    private bool _suppressPresetApply;
    private decimal _invoicePaidAmount;

    private ISaleEventService SaleEventService
    {
        get { return this._saleEventService ?? throw new InvalidOperationException("SaleEventService is not initialized."); }
    }

    /// <summary>Fired when the user changes <see cref="UIPaymentScheduleList.PaymentType"/>.</summary>
    public event Action? PaymentTypeChanged;

    /// <summary>Fired when validation should be re-run (e.g. schedule edits, preset changes).</summary>
    public event Action? ValidationRefreshRequested;

    /// <summary>
    /// Invoice's Terms of Payment value from the caller; forwarded to the data record.
    /// </summary>
    public TermsPaymentType? InvoiceTermsPaymentType { get; private set; }

    public override PaymentScheduleEditData GetNewItem()
    {
        return new PaymentScheduleEditData();
    }

    public override PaymentScheduleEditData GetDataObject()
    {
        return new PaymentScheduleEditData();
    }

    protected override void OnAfterInitializedController()
    {
        base.OnAfterInitializedController();

        IList<IInvoicePaymentSchedule> existingSchedules = this.EntInfo.GetParameter<IList<IInvoicePaymentSchedule>>(0);
        decimal invoiceTotal = this.EntInfo.GetParameter<decimal>(1);
        DateTime invoiceOccurredDate = this.EntInfo.GetParameter<DateTime>(2);
        DateTime invoiceDueDate = this.EntInfo.GetParameter<DateTime>(3);
        this._invoicePaidAmount = this.EntInfo.GetParameter<decimal>(4);
        // Nullable, with null as the default when the caller passes no terms type.
        this.InvoiceTermsPaymentType = this.EntInfo.GetParameter<TermsPaymentType?>(5, null);

        // Work on a private copy of the supplied schedules so that the caller's schedules are not modified here.
        this._saleEventService = ((IServiceCreator)this.Context).CreateService<ISaleEventService>(false);
        IList<IInvoicePaymentSchedule> workingSchedules = CloneSchedules(existingSchedules, this._saleEventService);

        // Suppress the property-changed notifications while the initial values are set.
        this.DataRecord.SuppressUIPropertyChanged = true;

        // Set the caller supplied context values first (order matters - derived properties reference these)
        this.DataRecord.InvoiceTotal = invoiceTotal;
        this.DataRecord.InvoiceOccurredDate = invoiceOccurredDate;
        this.DataRecord.InvoiceDueDate = invoiceDueDate;
        this.DataRecord.InvoiceTermsPaymentType = this.InvoiceTermsPaymentType;

        // Set payment type from existing schedules (or default)
        this.DataRecord.PaymentType = workingSchedules?.FirstOrDefault()?.Type ?? InvoicePaymentScheduleType.Percentage;

        // If there are existing schedules, load them into the INPC collection
        if (workingSchedules?.Count > 0)
        {
            this.DataRecord.InitializeSchedules(workingSchedules);
        }

        this.DataRecord.SuppressUIPropertyChanged = false;

        // Removing before adding keeps the handler from being attached twice if initialization
        // runs again.
        this.DataRecord.PropertyChanged -= this.DataRecord_PropertyChanged;
        this.DataRecord.PropertyChanged += this.DataRecord_PropertyChanged;
    }

    /// <summary>
    /// Builds the payment schedule list that will be applied to the invoice when the form is accepted.
    /// Preserves any existing payment data on the underlying entities (e.g. ReceivedAmount, ScheduleStatus)
    /// when transitioning from an existing schedule.
    /// </summary>
    public IList<IInvoicePaymentSchedule> BuildResultSchedules()
    {
        UIPaymentScheduleList? dataRecord = this.DataRecord;
        IList<IInvoicePaymentSchedule> resultSchedules = dataRecord?.GetSchedulesToReturn() ?? new List<IInvoicePaymentSchedule>();

        if (dataRecord != null)
        {
            // Rounds every row to currency and puts the rounding difference on the last row, so
            // the rows sum to the rounded invoice total.
            NormalizeSchedulesToCurrencyPrecision(resultSchedules);
        }

        PaymentScheduleHelper.ReallocateFromTotalPaid(resultSchedules, this._invoicePaidAmount);

        return resultSchedules;
    }

    /// <summary>
    /// Evaluates allocation and row-limit rules for the current schedule list.
    /// </summary>
    public PaymentScheduleValidationState? Validate()
    {
        UIPaymentScheduleList dataRecord = this.DataRecord;
        if (dataRecord == null)
        {
            return null;
        }

        return this.BuildValidationState(dataRecord);
    }

    private PaymentScheduleValidationState BuildValidationState(UIPaymentScheduleList dataRecord)
    {
        bool isTotalAllocatedValid = dataRecord.IsTotalAllocatedValid;
        int scheduleCount = dataRecord.Schedules.Count;
        // Twelve rows is the upper limit; AddSchedule enforces the same bound.
        bool canAddRow = scheduleCount < 12;
        string blockingMessage;

        if (scheduleCount < MinimumScheduleCount)
        {
            // Fewer than two rows always blocks the form, whatever the allocation state.
            blockingMessage = string.Format(
                Languages.Enum_ValidationCodes_SaleEvent_InvalidPaymentSchedulesTerms,
                null,
                scheduleCount);
        }
        else
        {
            blockingMessage = dataRecord.GetBlockingValidationMessage();
        }

        return new PaymentScheduleValidationState(isTotalAllocatedValid, canAddRow, blockingMessage);
    }

    /// <summary>
    /// Bridges DataRecord observer events to controller-level events consumed by the view.
    /// </summary>
    private void DataRecord_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Set while a preset is being applied, so property changes raised by InitializeSchedules
        // and SetSelectedPreset do not trigger a second application.
        if (this._suppressPresetApply)
        {
            return;
        }

        if (e.PropertyName == nameof(UIPaymentScheduleList.PaymentType))
        {
            this.PaymentTypeChanged?.Invoke();
            return;
        }

        if (e.PropertyName == nameof(UIPaymentScheduleList.Schedules))
        {
            this.ValidationRefreshRequested?.Invoke();
            return;
        }

        if (e.PropertyName != nameof(UIPaymentScheduleList.SelectedPreset))
        {
            return;
        }

        int? selectedPreset = this.DataRecord.SelectedPreset;
        if (!selectedPreset.HasValue || selectedPreset.Value <= 0)
        {
            return;
        }

        // Picking a preset equal to the current row count is ignored, so rows already edited by
        // hand are not rebuilt.
        if (this.DataRecord.Schedules.Count == selectedPreset.Value)
        {
            return;
        }

        this._suppressPresetApply = true;

        try
        {
            this.ApplyPreset(selectedPreset.Value);
        }
        finally
        {
            this._suppressPresetApply = false;
        }

        // Raised only once, after the suppression flag is reset, because the Schedules change
        // during ApplyPreset was swallowed.
        this.ValidationRefreshRequested?.Invoke();
    }

    /// <summary>
    /// Clears all existing schedules and creates <paramref name="count"/> new ones with equal distribution.
    /// </summary>
    public void ApplyPreset(int count)
    {
        if (count <= 0)
        {
            return;
        }

        IList<IInvoicePaymentSchedule> schedules = this.CreateSchedules(count);

        // Allocation works on the absolute value in cents and restores the sign afterwards,
        // because AllocateCentsByWeights rejects negative totals.
        long invoiceTotalCents = (long)Math.Round(this.DataRecord.InvoiceTotal * 100m, 0, MidpointRounding.AwayFromZero);
        decimal sign = invoiceTotalCents < 0 ? -1m : 1m;
        long totalCents = Math.Abs(invoiceTotalCents);

        // Percentage schedules split the total by whole percentages, such as 33/33/34; other types
        // split it evenly.
        long[] weights = this.DataRecord.PaymentType == InvoicePaymentScheduleType.Percentage
            ? BuildIntegerPercentWeights(count)
            : BuildEqualWeights(count);

        long[] amountCentsBySchedule = AllocateCentsByWeights(totalCents, weights);
        for (int index = 0; index < schedules.Count; index++)
        {
            schedules[index].ReceivableAmount = sign * ((decimal)amountCentsBySchedule[index] / 100m);
        }

        this._suppressPresetApply = true;

        try
        {
            this.DataRecord.InitializeSchedules(schedules);
            this.DataRecord.SetSelectedPreset(count);
        }
        finally
        {
            this._suppressPresetApply = false;
        }
    }

    /// <summary>
    /// Creates <paramref name="count"/> blank schedule entities with sequential installment numbers.
    /// </summary>
    private IList<IInvoicePaymentSchedule> CreateSchedules(int count)
    {
        List<IInvoicePaymentSchedule> schedules = new List<IInvoicePaymentSchedule>(count);

        for (int index = 0; index < count; index++)
        {
            IInvoicePaymentSchedule schedule = this.SaleEventService.GetNewPaymentSchedule();
            schedule.InstallmentNumber = index + 1;
            schedule.Type = this.DataRecord.PaymentType;
            schedule.Description = string.Format("Payment {0}", schedule.InstallmentNumber);

            schedules.Add(schedule);
        }

        // Carry the invoice due date onto the last generated payment unless the invoice is prepaid or COD.
        if (schedules.Count > 0 &&
            this.DataRecord.InvoiceDueDate != default &&
            !this.DataRecord.IsPrepaidOrCod)
        {
            schedules[schedules.Count - 1].DueDate = this.DataRecord.InvoiceDueDate.Date;
        }

        return schedules;
    }

    private void NormalizeSchedulesToCurrencyPrecision(IList<IInvoicePaymentSchedule> schedules)
    {
        if (schedules == null || schedules.Count == 0)
        {
            return;
        }

        List<IInvoicePaymentSchedule> orderedSchedules = schedules.OrderBy(s => s.InstallmentNumber).ToList();
        decimal invoiceTotal = RoundingUtility.RoundLocalCurrency(this.DataRecord.InvoiceTotal);

        // A zero total sets every row to zero, so no leftover amount can land on the last row.
        if (invoiceTotal == 0m)
        {
            foreach (IInvoicePaymentSchedule schedule in orderedSchedules)
            {
                schedule.ReceivableAmount = 0m;
            }

            return;
        }

        if (orderedSchedules.Count == 1)
        {
            orderedSchedules[0].ReceivableAmount = invoiceTotal;
            return;
        }

        decimal allocatedAmount = 0m;

        // Every row except the last is rounded. The last row takes the rest, so 100.00 split as
        // 33.333 ×3 becomes 33.33, 33.33 and 33.34.
        for (int index = 0; index < orderedSchedules.Count - 1; index++)
        {
            decimal roundedAmount = RoundingUtility.RoundLocalCurrency(orderedSchedules[index].ReceivableAmount);
            orderedSchedules[index].ReceivableAmount = roundedAmount;
            allocatedAmount += roundedAmount;
        }

        orderedSchedules[orderedSchedules.Count - 1].ReceivableAmount = RoundingUtility.RoundLocalCurrency(invoiceTotal - allocatedAmount);
    }

    private static long[] BuildEqualWeights(int count)
    {
        long[] weights = new long[count];
        for (int index = 0; index < count; index++)
        {
            weights[index] = 1;
        }

        return weights;
    }

    private static long[] BuildIntegerPercentWeights(int count)
    {
        // Integer percentage split across N schedules summing to 100.
        // Extra percentage points are added to the last schedules.
        int basePercent = 100 / count;
        int remainderPercent = 100 % count;

        long[] weights = new long[count];
        for (int index = 0; index < count; index++)
        {
            // The extra points go to the last remainderPercent indexes. With count over 100, some
            // weights are 0 and the first schedules get nothing.
            weights[index] = basePercent + (index >= count - remainderPercent ? 1L : 0L);
        }

        return weights;
    }

    private static long[] AllocateCentsByWeights(long totalCents, IReadOnlyList<long> weights)
    {
        if (totalCents < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(totalCents));
        }

        if (weights == null)
        {
            throw new ArgumentNullException(nameof(weights));
        }

        if (weights.Count == 0)
        {
            return Array.Empty<long>();
        }

        long sumWeights = 0;
        for (int index = 0; index < weights.Count; index++)
        {
            if (weights[index] < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(weights));
            }

            sumWeights += weights[index];
        }

        if (sumWeights <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(weights));
        }

        long[] allocated = new long[weights.Count];
        long allocatedSoFar = 0;

        for (int index = 0; index < weights.Count; index++)
        {
            // Floor division means the allocated shares never exceed the total, so the remainder
            // is 0 or more.
            long share = totalCents * weights[index] / sumWeights; // floor
            allocated[index] = share;
            allocatedSoFar += share;
        }

        // Example: 10000 cents with weights 1,1,1 gives 3333 each, leaving 1 cent that is added to
        // the last schedule, for a final 3334.
        long remainder = totalCents - allocatedSoFar;

        if (remainder > 0)
        {
            // Keep behaviour deterministic by placing the rounding residue onto the final schedule.
            allocated[allocated.Length - 1] += remainder;
        }

        return allocated;
    }

    /// <summary>
    /// Adds a new blank schedule entry and clears the preset selection.
    /// </summary>
    public void AddSchedule()
    {
        if (this.DataRecord.Schedules.Count >= 12)
        {
            return;
        }

        IInvoicePaymentSchedule newSchedule = this.SaleEventService.GetNewPaymentSchedule();
        newSchedule.InstallmentNumber = this.DataRecord.Schedules.Count + 1;
        newSchedule.Type = this.DataRecord.PaymentType;
        newSchedule.Description = string.Format("Payment {0}", newSchedule.InstallmentNumber);

        this.DataRecord.AddSchedule(newSchedule);

        this.ReallocateSchedulesIfPercentage();
        // Adding a row by hand means the list no longer matches a preset, so the selector is
        // cleared.
        this.DataRecord.SetSelectedPreset(-1);
    }

    /// <summary>
    /// Removes the schedule entry at the specified index.
    /// </summary>
    public void RemoveSchedule(int index)
    {
        this.DataRecord.RemoveSchedule(index);
        // Only Percentage schedules are spread again after a change; amounts of other types keep
        // their entered values.
        this.ReallocateSchedulesIfPercentage();
    }

    private void ReallocateSchedulesIfPercentage()
    {
        if (this.DataRecord.PaymentType != InvoicePaymentScheduleType.Percentage)
        {
            return;
        }

        int count = this.DataRecord.Schedules.Count;
        if (count <= 0)
        {
            return;
        }

        long invoiceTotalCents = (long)Math.Round(this.DataRecord.InvoiceTotal * 100m, 0, MidpointRounding.AwayFromZero);
        decimal sign = invoiceTotalCents < 0 ? -1m : 1m;
        long totalCents = Math.Abs(invoiceTotalCents);

        long[] weights = BuildIntegerPercentWeights(count);
        long[] amountCentsBySchedule = AllocateCentsByWeights(totalCents, weights);

        for (int index = 0; index < this.DataRecord.Schedules.Count; index++)
        {
            this.DataRecord.Schedules[index].ReceivableAmount = sign * ((decimal)amountCentsBySchedule[index] / 100m);
        }
    }

    /// <summary>
    /// Deep-copies the supplied schedules into newly-allocated entities owned by the supplied service.
    /// Returns an empty list when the source is null or empty so callers can rely on a non-null
    /// schedules collection.
    /// </summary>
    private static IList<IInvoicePaymentSchedule> CloneSchedules(IList<IInvoicePaymentSchedule> source, ISaleEventService service)
    {
        if (source == null || source.Count == 0)
        {
            // Unlike the deposit controller, this returns an empty list, so later null checks only
            // guard against the caller.
            return new List<IInvoicePaymentSchedule>();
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
}
