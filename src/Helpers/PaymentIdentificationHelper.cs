#region Using Directives

using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    /// <summary>
    /// Helper class for payment identification container service calls
    /// </summary>
    public class PaymentIdentificationHelper : IPaymentIdentificationHelper
    {
        #region Instance Variables

        private readonly IUIContext _context;

        #endregion

        #region Instance Construction

        public PaymentIdentificationHelper(IUIContext context)
        {
            _context = context;
        }

        #endregion

        #region Implementation of IPaymentIdentificationHelper

        /// <summary>
        /// Calls the container service to retrieve the payment identification result.
        /// </summary>
        public IPaymentIdentificationContainerResult GetPaymentIdentificationResult(
            IPaymentIdentificationContainer container)
        {
            var paymentIdentificationService = _context.CreateService<IPaymentIdentificationContainerService>();
            // The validation results from the service are discarded; only the result is returned.
            return paymentIdentificationService.GetPaymentIdentificationResult(container, out var validationResults);
        }

        /// <summary>
        /// Determines whether the application should identify payments
        /// </summary>
        /// <returns>True, if payment identification should happen, false otherwise.</returns>
        public bool ShouldIdentifyPayment()
        {
            // Don't identify payments if connected to a local file
            if (_context.IsLocalFile) return false;

            // Don't show identified payments if database is not in Australia
            if (_context.ComplianceRegion != VALNEVIK.Huxley.API.Configuration.ComplianceRegion.Australia) return false;

            // Checks run in order: local file, then region, then registration status. Each exits
            // early with false.
            var registrationStatus = _context.OnlineRegistration.OnlinePaymentsRegistrationStatus;

            // Don't show identified payments if online payments is not enabled
            switch (registrationStatus)
            {
                // Registration states that block identification.
                case OnlinePaymentsRegistrationStatus.NotEnabled:
                case OnlinePaymentsRegistrationStatus.Disabling:
                    return false;
            }

            // Payment identification applies once online payments is enabled
            return true;
        }

        #endregion
    }
}
