/*
 * Backs the process-payments step of a pay run. It summarises the run's results for cheque,
 * electronic and cash payments as formatted counts, totals and visibility flags. It also opens the
 * follow-on views for preparing electronic payments, printing paycheques and spending the cash
 * total. Per-method results are read from the pay run context's summary on first use and then kept
 * in fields for the life of the controller.
 */
using System.Linq;
using VALNEVIK.Huxley.API.CPLUX;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.CPLUX;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    // ReSharper disable once InconsistentNaming
    public class ProcessPaymentsController : BaseControllerBusinessObject<IPayRun, UIPayRun>
    {
        private ProcessPayrollResults _chequePayments;
        private ProcessPayrollResults _electronicPayments;
        private ProcessPayrollResults _cashPayments;

        /// <summary>
        /// This hides the base Context with a cast, so it throws InvalidCastException if the
        /// controller is hosted in a context that is not an IPayRunContext.
        /// </summary>
        public new IPayRunContext Context => (IPayRunContext) base.Context;

        public override IPayRun GetDataObject()
        {
            return Context.GetContainerObject().PayRun;
        }

        #region Command Handlers

        public void LaunchPrepareElectronicPayments()
        {
            EntityInfo containerEntity;

            // The view receives the electronic payment type and the pay run's payment date as
            // parameters.
            containerEntity = new EntityInfo(null, null, EditMode.AddNew, SelectedPaymentType.ElectronicPayment, DataRecord.PaymentDate);

            Context.Presenter.ShowUIView(UIViewType.ProcessPayment_PrepareElectronicPayments, containerEntity);
        }

        public void LaunchPrintPaycheques()
        {
            EntityInfo containerEntity;

            // The paycheque print view is filtered to paycheques and given the payment date and
            // the account taken from the cheque results.
            containerEntity = new EntityInfo(null, null, EditMode.AddNew, ChequeTypeFilter.Paycheque, DataRecord.PaymentDate, ChequePayments.AccountId);

            Context.Presenter.ShowUIView(UIViewType.Cheque_PrintPayCheques, containerEntity);
        }

        public void LaunchSpendMoney()
        {
            EntityInfo containerEntity;

            // A generic dialog hosts the SpendMoney view, prefilled with the cash payments total
            // and the payment date.
            containerEntity = new EntityInfo(null, null, EditMode.AddNew, UIViewType.SpendMoney, CashPayments.TotalAmount, DataRecord.PaymentDate);

            Context.Presenter.ShowUIView(UIViewType.Generic_Dialog_Properties, containerEntity);
        }

        #endregion

        #region Properties

        /// <summary>
        /// "D" formats the count as a plain integer. "C2" below formats totals as currency with two
        /// decimals in the current culture.
        /// </summary>
        public string ChequePaymentsTotalCount => ChequePayments.TotalCount.ToString("D");

        public string ChequePaymentsTotalAmount => ChequePayments.TotalAmount.ToString("C2");

        /// <summary>
        /// The section for a payment method is shown only when that method has at least one
        /// payment.
        /// </summary>
        public bool ChequePaymentsVisible => ChequePayments.TotalCount > 0;

        public string ElectronicPaymentsTotalCount => ElectronicPayments.TotalCount.ToString("D");

        public string ElectronicPaymentsTotalAmount => ElectronicPayments.TotalAmount.ToString("C2");

        public bool ElectronicPaymentsVisible => ElectronicPayments.TotalCount > 0;

        public string CashPaymentsTotalCount => CashPayments.TotalCount.ToString("D");

        public string CashPaymentsTotalAmount => CashPayments.TotalAmount.ToString("C2");

        public bool CashPaymentsVisible => CashPayments.TotalCount > 0;

        /// <summary>
        /// The result is computed once and then reused, so later changes to Context.PayRunSummary
        /// are not reflected in this controller instance.
        /// </summary>
        protected ProcessPayrollResults ChequePayments => _chequePayments ?? (_chequePayments = GetPayrollResults(PaymentMethodEmployee.Cheque));

        protected ProcessPayrollResults ElectronicPayments => _electronicPayments ?? (_electronicPayments = GetPayrollResults(PaymentMethodEmployee.ElectronicPayment));

        protected ProcessPayrollResults CashPayments => _cashPayments ?? (_cashPayments = GetPayrollResults(PaymentMethodEmployee.Cash));

        private ProcessPayrollResults GetPayrollResults(PaymentMethodEmployee paymentMethod)
        {
            // A null summary is treated like a missing entry, through the null-conditional call.
            var payrollResult = Context.PayRunSummary?.FirstOrDefault(r => r.PaymentMethod == paymentMethod);

            if (payrollResult == null)
            {
                // A zero placeholder keeps the properties working when no entry exists: the count
                // shows "0", the total shows as zero currency, and the section is hidden.
                payrollResult = new ProcessPayrollResults(paymentMethod, 0, 0.00m);
            }

            return payrollResult;
        }

        #endregion
    }
}
