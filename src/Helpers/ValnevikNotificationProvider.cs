/*
 * Queues smart email notifications through the notification container service and maps its
 * validation errors to exceptions. SendNotificationToQueue validates the batch, checks that smart
 * email is available, and ensures resource types needing on-demand PDF generation carry an entity
 * Uid. It then builds the container with NotificationContainerBuilder, starts telemetry tasks and
 * queues the container. Availability depends on state fixed in the constructor: a cloud
 * connection, the online-email company preference, and a default send-email profile fetched only
 * when both hold. Telemetry runs on background tasks that log their own failures, so queueing is
 * not blocked by them.
 */
using System.Linq;
using System.ServiceModel;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Extensions;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.Controllers.Extensions;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class ValnevikNotificationProvider : IValnevikNotificationProvider
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly bool _isOnlineCF;
        private readonly bool _isOnlineEmail;
        
        private readonly ICompanySendEmailProfile _companyDefaultEmailProfile;
        private readonly IUIContext _context;
        /// <summary>
        /// Takes the version string and the telemetry flag; when none is injected, the default
        /// builds a TelemetryTracker.
        /// </summary>
        private readonly Func<string, bool, ITelemetryTracker> _telemetryTrackerFactory;
        private readonly ITelemetryTracker _telemetryTracker;
        /// <summary>
        /// Lazy, so the metrics collection is created from the context only when a tracking call
        /// first reads _metrics.Value.
        /// </summary>
        private readonly Lazy<TrackableMetricsCollection> _metrics;

        public ValnevikNotificationProvider(IUIContext context, Func<string, bool, ITelemetryTracker> telemetryTrackerFactory = null)
        {
            _isOnlineCF = context.Connection.IsCloudConnection;
            _context = context;
            _isOnlineEmail = _context.CompanyPreferences.IsOnlineEmail;

            // The profile service is called only when both flags hold; otherwise the profile stays
            // null and CanSendSmartEmail is false.
            if (_isOnlineCF && _isOnlineEmail)
            {
                _companyDefaultEmailProfile = _context
                    .CreateService<ICompanySendEmailProfileContainerService>()
                    .GetCompanyDefaultSendEmailProfile();
            }

            _telemetryTrackerFactory = telemetryTrackerFactory ?? new Func<string, bool, ITelemetryTracker>(
                (huxleyVersion, isTelemetryEnabled) => new TelemetryTracker(huxleyVersion, isTelemetryEnabled));

            // The tracker is created once per provider, from the cloud context's version and the
            // config telemetry flag.
            _telemetryTracker = _telemetryTrackerFactory(
                _context.CloudContext.HuxleyVersion,
                _context.Config.IsTelemetryEnabled);

            _metrics = new Lazy<TrackableMetricsCollection>(() => _telemetryTracker.CreateCollection(_context));
        }

        /// <summary>
        /// All three conditions are required, so a cloud connection with online email on but no
        /// default profile returned still reports false.
        /// </summary>
        public bool CanSendSmartEmail => _isOnlineCF && _isOnlineEmail && _companyDefaultEmailProfile != null;

        public bool SendNotificationToQueue(IEnumerable<NotificationDetail> notificationDetails, 
            IDictionary<string, object> emailProperties)
        {
            // An empty batch throws ArgumentException before the availability check, and both
            // checks run before any entry is inspected or any attachment uploaded.
            if (notificationDetails.IsNullOrEmpty())
            {
                throw new ArgumentException("emailDetails must not be null or empty");
            }

            if (!(CanSendSmartEmail))
            {
                throw new NotSupportedException("Unable to send smart email");
            }

            // Every entry is checked before the container is built, so one missing Uid aborts the
            // whole batch before any upload happens.
            notificationDetails.ForEach(e => EnsureOnlineEmailHasUId(e.ResourceType, e.Uid));

            var notificationContainer = BuildNotificationPayload(notificationDetails, emailProperties);

            // Telemetry runs after the build because it reads SmsMessage and MessageBody from the
            // built entries, and it runs before queueing. Its failures are logged, not thrown.
            SendRelatedTelemetryEvents(notificationContainer);

            // Returns the service's WasSent flag unless a mapped validation error throws first.
            return QueueNotification(notificationContainer);
        }

        /// <summary>
        /// Starts one task for the batch, plus one for each invoice-template entry, each body
        /// containing angle brackets and each body containing a URL. A single entry can therefore
        /// yield up to three tasks.
        /// </summary>
        private void SendRelatedTelemetryEvents(INotificationContainer container)
        {
            try
            {
                // A missing container, details list or tracker returns early, and any exception
                // while creating the tasks is logged by the catch below.
                if (container?.NotificationDetails == null || _telemetryTracker == null || _metrics == null)
                {
                    return;
                }

                // Note: The failure of a particular event should not impact another. 
                // NOTE: DO NOT MOVE THE LOCATION OF LAMBDA FUNCTION IN TELEMETRY TASK EXECUTIONS
                // NOTE: FIELD VALUES NEED TO BE ASSIGNED LATE
                // BECAUSE THE VALUES ARE EVALUATED WHEN LAMBDA EXEXCUTES WHICH MIGHT BE SLIGHTLY DELAYED AFTER LAMBDA CREATION
                var telemetryTasks = new List<Task>
                {
                    CreateSafeTask(
                        () =>
                        {
                            // Create and track a trackable metrics specific to batch queueing telemetry
                            // Generate a batch identifier, use unique value for every smart email batch queueing operation
                            var batchId = Guid.NewGuid().ToString();
                            // The recorded count is the number of entries in the container, which
                            // equals the input batch size because the builder adds one entry per
                            // input.
                            _telemetryTracker.TrackEmailBatchQueing(batchId, container.NotificationDetails.Count);
                        },
                        errorMessage: "Failed to capture telemetry for Email Batch Queueing")
                };
                
                // Emailed Invoice
                telemetryTasks.AddRange(container.NotificationDetails
                    .Where(detail => detail is { ResourceType: EmailResourceType.HTMLInvoiceTemplate })
                    .Select(detail => CreateSafeTask(
                        () =>
                        {
                            // Create and track a trackable metric specific to Email method (Invoice)
                            _telemetryTracker.TrackEmailInvoice(new EmailInvoiceTrackableModel
                            {
                                CompanyDataFileId = _context?.CompanyLicence?.DataFileGuid,
                                InvoiceId = detail.Uid,
                                EmailMethod = EmailMethods.SmartEmail,
                                IsSmsNotificationChecked = detail.SmsMessage != null // True if user check send SMS checkbox, otherwise it is set to False during sending, if the CC applied SMS payment condition.
                            });
                        },
                        errorMessage: "Failed to capture telemetry for Email Invoice")));

                // Embedded HTMLs
                telemetryTasks.AddRange(container.NotificationDetails
                    .Where(detail => (detail?.EmailMessage?.MessageBody ?? string.Empty).ContainsAngleBrackets())
                    .Select(detail => CreateSafeTask(() => TrackHtmlEmbeddedEmail(detail), 
                        errorMessage: "Failed to capture telemetry for Embedded HTML in Email")));

                // Urls
                telemetryTasks.AddRange(container.NotificationDetails
                    .Where(detail => (detail?.EmailMessage?.MessageBody ?? string.Empty).ContainsUrl())
                    .Select(detail => CreateSafeTask(() => TrackUrlEmail(detail), 
                        errorMessage: "Failed to capture telemetry for URL in Email")));

                Task.WhenAll(telemetryTasks);
            }
            catch (Exception e)
            {
                _logger.ErrorException("Could not capture smart email batch enqueueing via Telemetry", e);
                // Skip rethrowing as telemetry failure should not be a blocker
            }
        }

        /// <summary>
        /// Wraps the action in Task.Run and logs errorMessage instead of rethrowing. One failed
        /// event therefore neither faults its task nor stops the other events.
        /// </summary>
        private Task CreateSafeTask(Action action, string errorMessage)
        {
            return Task.Run(() =>
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception e)
                {
                    _logger.ErrorException(errorMessage, e);
                    // Skip rethrowing as telemetry failure should not be a blocker
                }
            });
        }

        private void TrackHtmlEmbeddedEmail(INotificationDetails detail)
        {
            // Reading _metrics.Value creates the collection on first use. The chain adds the email
            // method and resource type before building the telemetry named EmailWithEmbeddedHtml.
            _telemetryTracker.Send(_metrics.Value
                // Create and track a trackable metrics specific to Email method
                .IncludeEmailMethod(EmailMethods.SmartEmail)
                // Resource Type
                .IncludeResourceType(detail?.ResourceType ?? default(EmailResourceType))
                .BuildHtmlTelemetry("EmailWithEmbeddedHtml"));
        }

        /// <summary>
        /// Uses the same chain as TrackHtmlEmbeddedEmail and differs only in the telemetry name.
        /// </summary>
        private void TrackUrlEmail(INotificationDetails detail)
        {
            _telemetryTracker.Send(_metrics.Value
                // Create and track a trackable metrics specific to Email method
                .IncludeEmailMethod(EmailMethods.SmartEmail)
                // Resource Type
                .IncludeResourceType(detail?.ResourceType ?? default(EmailResourceType))
                .BuildHtmlTelemetry("EmailWithUrl"));
        }

        // Only HTML templates can have the pdf generated on demand
        private void EnsureOnlineEmailHasUId(EmailResourceType resourceType, Guid? entityUid)
        {
            // Throws when the resource type needs on-demand PDF generation and the Uid is null or
            // Guid.Empty; other resource types may have no Uid.
            if (resourceType.OnlineEmailWithOnDemandPdfGeneration() && (!entityUid.HasValue || entityUid.Equals(Guid.Empty)))
            {
                throw new HuxleyLiveServicesException(ExceptionCodes.NotificationMissingEntityUid);
            }
        }

        private bool QueueNotification(INotificationContainer container)
        {
            // Computed before sending so that the rate-limit checks can choose SMS-aware exception
            // codes.
            var includingSms = container.NotificationDetails.Any(x => x.SmsMessage != null);

            var notificationService = _context.CreateService<INotificationContainerService>();
            var result = notificationService.SendNotification(container);
            // Validation results are inspected even after the service returns, and a mapped error
            // throws instead of returning WasSent.
            HandleServiceValidationResults(result.ValidationResults, includingSms);
            return result.WasSent;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match throws. With both a Subject error and a
        /// rate-limit error, only the subject exception surfaces. Errors matching none of the
        /// checks are ignored.
        /// </summary>
        private static void HandleServiceValidationResults(IEnumerable<IValidationResult> validationResults, bool includingSms)
        {
            // Every input is filtered to Error severity.
            var errors = validationResults
                .Where(x => x.Severity == Severity.Error)
                .ToList();
            if(errors.Any(x => x.PropertyName == "Subject"))
            {
                throw new HuxleyServiceException(ExceptionCodes.ContainerSubjectValueNotProvided);
            }

            if(errors.Any(x => x.PropertyName == "ToEmail"))
            {
                throw new HuxleyServiceException(ExceptionCodes.ContainerSendToValueNotProvided);
            }

            // A FromName error counts only when the business object's runtime type name equals the
            // text IEmailMessage; a FromEmail error always counts.
            if (errors.Any(x => x.PropertyName == "FromEmail" || 
                                           (x.PropertyName == "FromName" && x.BusinessObject.GetType().Name == nameof(IEmailMessage))))
            {
                throw new HuxleyServiceException(ExceptionCodes.ContainerReplyFromValueNotProvided);
            }

            if (errors.Any(l => l.Code == ValidationCodeValues.EmailRateLimitingRestrictionError))
            {
                throw new HuxleyServiceException(ExceptionCodes.NotificationRateLimitError);
            }

            // For the individual, company and product-key rate limits, includingSms picks the
            // code. An individual-limit error on a batch where any entry has an SMS gives
            // EmailAndSmsRateLimitIndividualError.
            if (errors.Any(l => l.Code == ValidationCodeValues.EmailRateLimitingIndividualRestrictionError))
            {
                throw new HuxleyServiceException(includingSms ? ExceptionCodes.EmailAndSmsRateLimitIndividualError : ExceptionCodes.NotificationRateLimitIndividualError);
            }

            if (errors.Any(l => l.Code == ValidationCodeValues.EmailRateLimitingCompanyRestrictionError))
            {
                throw new HuxleyServiceException(includingSms ? ExceptionCodes.EmailAndSmsRateLimitCompanyError : ExceptionCodes.NotificationRateLimitCompanyError);
            }

            if (errors.Any(l => l.Code == ValidationCodeValues.EmailRateLimitingProductKeyRestrictionError))
            {
                throw new HuxleyServiceException(includingSms ? ExceptionCodes.EmailAndSmsRateLimitProductKeyError : ExceptionCodes.NotificationRateLimitProductKeyError);
            }
        }

        private INotificationContainer BuildNotificationPayload(IEnumerable<NotificationDetail> notificationDetails,
            IDictionary<string, object> emailProperties)
        {
            // A new builder is made on each call with the profile fetched in the constructor. Its
            // null result for an empty batch cannot reach here, because SendNotificationToQueue
            // rejects empty input first.
            return new NotificationContainerBuilder(_companyDefaultEmailProfile, _context, emailProperties)
                .Build(notificationDetails);
        }
    }
}
