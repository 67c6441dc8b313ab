/*
 * Shows a batch payment read-only except for its status, which changes only through SetStatus.
 * That method stores the new status on the projection and raises a notice for Status, so the row's
 * text refreshes.
 */
using System;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive
{
    /// <summary>A row of the manage payments list: a batch of superannuation payments and its status.</summary>
    public class UIBatchPayment : UIObject<IBatchPaymentProjection>
    {
        public UIBatchPayment()
        {
        }

        public UIBatchPayment(IBatchPaymentProjection batchPayment) : base(batchPayment)
        {
        }

        public Guid BatchPaymentId => BusinessObject.BatchPaymentId;

        public DateTime DateOccurred => BusinessObject.DateOccurred;

        public string EventIdentifier => BusinessObject.EventIdentifier;

        public decimal Amount => BusinessObject.Amount;

        /// <summary>
        /// Gives the status's Description, or null when no status is set, so the cell shows empty
        /// instead of failing.
        /// </summary>
        public string Status => BusinessObject.Status?.Description;

        public void SetStatus(BatchPaymentStatus status)
        {
            BusinessObject.Status = status;
            OnPropertyChanged(nameof(Status));
        }
    }
}
