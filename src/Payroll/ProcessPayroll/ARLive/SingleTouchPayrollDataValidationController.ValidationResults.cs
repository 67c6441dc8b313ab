namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    using Base;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using VALNEVIK.Huxley.API.Entities.PayrollAU;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.ApplicationServices.Payroll;
    using VALNEVIK.Huxley.API.DTO;
    using VALNEVIK.Huxley.UI.API;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Model.Context.ARLive;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
    using VALNEVIK.Huxley.UI.Utilities;
    using VALNEVIK.Huxley.API;

    /// <summary>
    /// Controller to display single touch payroll pre-pay run data validation
    /// </summary>
    public partial class SingleTouchPayrollDataValidationController
    {
        /// <summary>
        /// Message box alert
        /// </summary>
        public IMessageBoxAlert MessageBoxAlert { get; set; }

        /// <summary>
        /// Single touch payroll records errors and warnings
        /// </summary>
        public IEnumerable<IPayrunValidationError> DataValidationResults { get; set; }

        /// <summary>
        /// parent controller
        /// </summary>
        public ISelectEditEmployeesPayController ParentController { get; set; }

        /// <summary>
        /// data validation params
        /// </summary>
        public SingleTouchPayrollDataValidationParams DataValidationParams { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SingleTouchPayrollDataValidationController()
            : this(new MessageBoxAlert())
        {
            // Starts with an empty list so the results are not null before validation runs. The
            // constructor that takes an alert leaves them null.
            DataValidationResults = new List<IPayrunValidationError>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="messageBoxAlert">message box alert</param>
        public SingleTouchPayrollDataValidationController(IMessageBoxAlert messageBoxAlert)
        {
            // Taking the alert as a parameter lets tests supply a fake dialog.
            MessageBoxAlert = messageBoxAlert;
        }

        /// <summary>
        /// Extract controller's parameteres
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // Parameters are read by position: 0 is the results, 1 the parent controller and 2 the
            // validation params. With fewer than three, all of them are ignored. A parameter of
            // the wrong type leaves its property unchanged.
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Count() >= 3)
                {
                    if (EntInfo.Parameters[0] is IEnumerable<IPayrunValidationError>)
                    {
                        DataValidationResults = (EntInfo.Parameters[0] as IEnumerable<IPayrunValidationError>);
                    }
                    if (EntInfo.Parameters[1] is ISelectEditEmployeesPayController)
                    {
                        ParentController = (EntInfo.Parameters[1] as ISelectEditEmployeesPayController);

                    }
                    if (EntInfo.Parameters[2] is SingleTouchPayrollDataValidationParams)
                    {
                        DataValidationParams = (EntInfo.Parameters[2] as SingleTouchPayrollDataValidationParams);
                    }
                }
            }
        }


        /// <summary>
        /// Get single touch payroll pre-pay run record results from service
        /// </summary>
        public void GetSingleTouchPayrollDataValidationResults()
        {
            try
            {
                // The using block disposes the wait animation when it ends, including on an
                // exception, so the animation is gone before the retry dialog appears.
                using (Context.Presenter.CreateWaitAnimation(Languages.SingleTouchPayroll_PrePayrun_DataValidation_Splash_Description))
                {
                    // Needs ParentController and DataValidationParams to be set first. If either
                    // is null this throws NullReferenceException, which the general catch
                    // rethrows.
                    var employeePaymentTemplates = ParentController
                                    .CheckedEmployeePaymentTemplates
                                    .Select(a => a.BusinessObject)
                                    .ToList();

                    // The container comes from the parent's pay-run context, not this
                    // controller's.
                    var container = ((IPayRunContext)ParentController.Context).GetContainerObject();

                    // Replaces any earlier results instead of adding to them.
                    DataValidationResults = Context.PayrunDataValidationForStp(
                                                employeePaymentTemplates,
                                                container,
                                                DataValidationParams.DateOccured,
                                                DataValidationParams.AuthToken,
                                                DataValidationParams.PayRunId,
                                                DataValidationParams.IsAdjustment);
                }
            }
            catch (HuxleySingleTouchPayrollServiceException)
            {
                // we dont need to log this exception. the service has already logged this exception.
                // Here we displlay a dialog to the user to try again or cancel. 
                // Showing this dialog is the description of this exception.
                HandleDataValidationException();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Handles a data validation exception
        /// Display try again / cancel dialog
        /// </summary>
        private void HandleDataValidationException()
        {
            // ask the retry/cancel question. Yes and No is meant to be Try Again and Cancel. 
            // Standard MessageBoxAlert doesnt do custom button types.
            var result = MessageBoxAlert.Show(
                            MessageBoxAlertType.Warning,
                            Languages.SingleTouchPayrun_DataValidation_ServiceDown_Message,
                            Languages.SingleTouchPayrun_DataValidation_ServiceDown_Title,
                            MessageBoxAlertButtons.YesNo,
                            "Try again",
                            string.Empty,
                            "Cancel");

            // Retrying calls the fetch again recursively, so each failure can show the dialog
            // again. Cancelling keeps whatever results were there before.
            if (result == DialogResult.OK)
            {
                // Fetch the payrun data validation results again...
                GetSingleTouchPayrollDataValidationResults();
            }
        }
    }
}
