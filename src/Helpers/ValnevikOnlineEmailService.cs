/*
 * Sends one or more online email details through the cloud email invoice service. The constructor
 * reads the cloud connection and online email flags and loads the company's default send-email
 * profile only when both are set, so CanSendSmartEmail also needs that profile to exist.
 * SendOnlineEmail checks its input and requires a Uid on each detail whose resource type needs an
 * on-demand PDF. It then builds one invoice container for all details, queues it, and turns the
 * service's validation errors into coded exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.SendEmail;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class ValnevikOnlineEmailService
    {
        private readonly bool _isOnlineCF;
        private readonly bool _isOnlineEmail;

        private readonly ICompanySendEmailProfile _companyDefaultEmailProfile;
        private readonly IUIContext _context;

        public ValnevikOnlineEmailService(IUIContext context)
        {
            _isOnlineCF = context.Connection.IsCloudConnection;
            _context = context;
            _isOnlineEmail = _context.CompanyPreferences.IsOnlineEmail;

            if (_isOnlineCF && _isOnlineEmail)
            {
                // Skipped otherwise, leaving the profile null, which keeps CanSendSmartEmail
                // false.
                _companyDefaultEmailProfile = _context.CreateService<ICompanySendEmailProfileContainerService>(false).GetCompanyDefaultSendEmailProfile();
            }
        }

        public bool CanSendSmartEmail
        {
            get { return _isOnlineCF && _isOnlineEmail && _companyDefaultEmailProfile != null; }
        }

        public bool SendOnlineEmail(IEnumerable<OnlineEmailDetail> emailDetails, IDictionary<string,object> emailProperties)
        {
            if (emailDetails.IsNullOrEmpty())
                throw new ArgumentException("emailDetails must not be null or empty");

            if (!CanSendSmartEmail)
                throw new NotSupportedException("Unable to send smart email");

            // Every detail is checked before anything is built, so one missing Uid stops the whole
            // batch.
            emailDetails.ForEach(e => EnsureOnlineEmailHasUId(e.ResourceType, e.Uid));
            
            var container = BuildInvoiceEmailPayloadContainer(emailDetails, emailProperties);
            
            return QueueEmail(container);
        }

        private void EnsureOnlineEmailHasUId(EmailResourceType resourceType, Guid? entityUid)
        {
            //Some entities like item and pay to do not have the PDF generated
            //in this case we will not send a PDF attachment so don't need a Uid
            if (resourceType.OnlineEmailWithOnDemandPdfGeneration())
            {
                // Both a missing Uid and Guid.Empty are rejected for resource types whose PDF is
                // generated on demand.
                if (!entityUid.HasValue || entityUid.Equals(Guid.Empty))
                    throw new HuxleyLiveServicesException(ExceptionCodes.InvoiceUidIsNotSet);
            }
        }

        private bool QueueEmail(IEmailInvoiceContainer container)
        {
            var emailService = _context.CreateService<IEmailInvoiceContainerService>(false);
            var c = emailService.EmailInvoice(container);

            // Validation results are examined before WasSent is returned, so an error matching one
            // of the rules below throws instead of returning.
            HandleServiceValidationResults(c.ValidationResults);
            return c.WasSent;
        }

        private static void HandleServiceValidationResults(
            IEnumerable<IValidationResult> validationResults )
        {

            // Only Error severity counts, and the checks run in a fixed order so the first match
            // decides: a result with both Subject and ToEmail errors throws EmailSubjectIsMissing.
            // Errors matching no rule are ignored.
            var errors = validationResults.Where(x => x.Severity == Severity.Error).ToList();

            if (errors.Any(x => x.PropertyName == "Subject"))
            {
                throw new HuxleyServiceException(ExceptionCodes.EmailSubjectIsMissing);
            }
            if (errors.Any(x => x.PropertyName == "ToEmail"))
            {
                throw new HuxleyServiceException(ExceptionCodes.EmailAddressIsInvalidOrMissing);
            }
            // A problem with either the sender address or the sender name is reported as a
            // reply-to address error.
            if (errors.Any(x => x.PropertyName == "FromEmail" || x.PropertyName == "FromName"))
            {
                throw new HuxleyServiceException(ExceptionCodes.ReplyToAddressIsInvalidOrMissing);
            }
            if (errors.Any(l => l.Code == ValidationMessages.NameTooLong))
            {
                throw new HuxleyServiceException(ExceptionCodes.PersonalisedFromEmailNameIsTooLong);
            }
        }

        private IEmailInvoiceContainer BuildInvoiceEmailPayloadContainer(IEnumerable<OnlineEmailDetail> emailDetails, IDictionary<string,object> emailProperties)
        {
            // All details go into one container together with the company name and the caller's
            // common email properties.
            var container = new OnlineInvoiceEmailContainerBuilder(_companyDefaultEmailProfile, _context)
                .WithCompanyName(_context.Company.CompanyName)
                .WithCommonEmailProperties(emailProperties)
                .Build(emailDetails);
            return container;
        }
    }
}
