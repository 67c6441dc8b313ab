/*
 * Controller for a part-payment options modal that records which button the user pressed and sends
 * matching telemetry. Both item factories start the options with no event and empty choices, and
 * initialisation then preselects the first option. Each button handler stores its event type
 * before tracking, which lets the close handler skip tracking once a button has been pressed.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class SplitPaymentsController : BaseControllerBusinessObject<SplitPaymentsOptions, UISplitPaymentsOptions>
    {
        private SplitPaymentsOptions _splitPaymentsOptions;
        private ITelemetryTracker _telemetryTracker;

        /// <summary>
        /// Both factories build the same blank record: event None, with no option index, content or
        /// free text.
        /// </summary>
        public override SplitPaymentsOptions GetNewItem()
        {
            _splitPaymentsOptions = new SplitPaymentsOptions();
            _splitPaymentsOptions.EventType = SplitPaymentsFakeDoorTestingEventType.None;
            _splitPaymentsOptions.PartPaymentOptionIndex = null;
            _splitPaymentsOptions.PartPaymentOptionContent = null;
            _splitPaymentsOptions.FreeText = null;

            return _splitPaymentsOptions;
        }

        public override SplitPaymentsOptions GetDataObject()
        {
            _splitPaymentsOptions = new SplitPaymentsOptions();
            _splitPaymentsOptions.EventType = SplitPaymentsFakeDoorTestingEventType.None;
            _splitPaymentsOptions.PartPaymentOptionIndex = null;
            _splitPaymentsOptions.PartPaymentOptionContent = null;
            _splitPaymentsOptions.FreeText = null;

            return _splitPaymentsOptions;
        }

        /// <summary>
        /// Runs after base initialisation so that DataRecord exists. Index 0 is reported to
        /// telemetry as option 1.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            
            // By default option 1 is selected
            DataRecord.PartPaymentOptionIndex = 0;
        }
        
        /// <summary>
        /// Read inside the tracking try block, so a failure here is swallowed too.
        /// </summary>
        private OnlinePaymentsRegistrationStatus OpStatus => Context.OnlineRegistration.OnlinePaymentsRegistrationStatus;


        #region Event Handling

        public void HandlingClickedRegisterInterestButton()
        {
            DataRecord.EventType = SplitPaymentsFakeDoorTestingEventType.RegisteredClick;
            TrackPartialPaymentFakeDoorEvent(PartialPaymentFakeDoorAction.SubmitOption);
        }

        public void HandlingClickedNotForMeButton()
        {
            DataRecord.EventType = SplitPaymentsFakeDoorTestingEventType.NotForMeClick;
            TrackPartialPaymentFakeDoorEvent(PartialPaymentFakeDoorAction.SubmitNotForMe);
        }

        /// <summary>
        /// EventType is still None only if neither button handler ran, so closing after a button
        /// press sends no second event.
        /// </summary>
        public void HandlingClosedFakeDoorModal()
        {
            if (DataRecord.EventType == SplitPaymentsFakeDoorTestingEventType.None)
            {
                TrackPartialPaymentFakeDoorEvent(PartialPaymentFakeDoorAction.CloseModal);
            }
        }

        #endregion

        #region Telemetry Tracking

        /// <summary>
        /// Created on first use and reused.
        /// </summary>
        private ITelemetryTracker TelemetryTracker => _telemetryTracker ??= 
            new TelemetryTracker(Context?.CloudContext?.HuxleyVersion, isTelemetryEnabled: Context.Config.IsTelemetryEnabled);

        /// <summary>
        /// Common method to track partial payment fake door events with minimal code duplication
        /// </summary>
        /// <param name="action">The action being performed (submit option, not for me, close modal)</param>
        private void TrackPartialPaymentFakeDoorEvent(PartialPaymentFakeDoorAction action)
        {
            // MerchantHasOp is true only when the online payments status is Payable. Any exception
            // is caught and dropped, so tracking never interrupts the handlers.
            try
            {
                var bankFeedStatus = OpStatus;

                var trackingData = new PartialPaymentFakeDoorTrackableModel
                {
                    MerchantHasOp = bankFeedStatus == OnlinePaymentsRegistrationStatus.Payable
                };

                // For submit events, add additional data
                if (action == PartialPaymentFakeDoorAction.SubmitOption)
                {
                    // Only the register-interest path adds the option details and comments; the
                    // other actions send just the merchant flag. For example, a stored index of 2
                    // is sent as 3, and a null index stays null.
                    trackingData.PartPaymentOptionIndex = DataRecord.PartPaymentOptionIndex + 1; // Reported as 1-based
                    trackingData.PartPaymentOptionContent = DataRecord.PartPaymentOptionContent;
                    trackingData.CommentsText = DataRecord.FreeText;
                }

                TelemetryTracker.TrackPartialPaymentFakeDoor(action, trackingData);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
