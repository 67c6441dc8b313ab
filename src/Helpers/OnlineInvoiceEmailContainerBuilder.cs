/*
 * Assembles an email container for sending online invoices, with one message per supplied detail
 * item. A company send-email profile supplies the CC, reply-to and sender name and the delivery
 * option used for every message. WithCompanyName and WithCommonEmailProperties set shared values
 * before Build, and each chains by returning the same builder. Build delegates message creation,
 * including attachment upload, to OnlineEmailHelper.CreateOnlineEmailMessage and copies the
 * remaining detail fields onto each IEmailDetails.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.SendEmail;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.ARLive.Dynamic;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class OnlineInvoiceEmailContainerBuilder
    {
        /// <summary>
        /// The constructor accepts a null profile, but Build rejects it.
        /// </summary>
        private readonly ICompanySendEmailProfile _companyDefaultEmailProfile;
        private string _companyName;
        private readonly IUIContext _context;

        private IList<IEmailDetails> _emailInvoiceDetails { get; set; }
        /// <summary>
        /// Starts as an empty dictionary and is replaced wholesale by WithCommonEmailProperties.
        /// Build hands this same dictionary reference to the container, so later changes to it show
        /// through.
        /// </summary>
        private IDictionary<string, object> _commonEmailProperties { get; set; }

        public OnlineInvoiceEmailContainerBuilder(ICompanySendEmailProfile profile, IUIContext context)
        {
            _emailInvoiceDetails = new List<IEmailDetails>();
            _commonEmailProperties = new Dictionary<string, object>();
            _companyDefaultEmailProfile = profile;
            _context = context;
        }

        /// <summary>
        /// Set the company name.
        /// </summary>
        /// <param name="companyName">
        /// The company name to use in an email.
        /// </param>
        /// <returns>
        /// An instance of <see cref="OnlineInvoiceEmailContainerBuilder"/>.
        /// </returns>
        public OnlineInvoiceEmailContainerBuilder WithCompanyName(string companyName)
        {
            _companyName = companyName;
            return this;
        }

        /// <summary>
        /// Set the common email properties
        /// </summary>
        /// <param name="properties">
        /// A dictionary of email properties.
        /// </param>
        /// <returns>
        /// An instance of <see cref="OnlineInvoiceEmailContainerBuilder"/>.
        /// </returns>
        public OnlineInvoiceEmailContainerBuilder WithCommonEmailProperties(IDictionary<string, object> properties)
        {
            // The passed dictionary is stored as is, and a null argument is not rejected, so it
            // reaches the container's EmailProperties.
            _commonEmailProperties = properties;
            return this;
        }

        /// <summary>
        /// Build and email container for Online invoice.
        /// </summary>
        /// <param name="emailDetails">
        /// Email details
        /// </param>
        /// <returns>
        /// An <see>
        ///              <cref>IEmailInvoiceContainer</cref>
        ///     </see>
        /// </returns>
        public IEmailInvoiceContainer Build(IEnumerable<OnlineEmailDetail> emailDetails)
        {
            // Checked before the empty-input test, so a missing profile throws even when there is
            // nothing to send.
            if (_companyDefaultEmailProfile == null)
            {
                throw new ArgumentException("Company email profile is null");
            }
            if (emailDetails.IsNullOrEmpty())
            {
                // Empty input returns null rather than an empty container, so callers must handle
                // null.
                return null;
            }

            IEmailInvoiceContainer emailInvoiceContainer = ARLiveDynamicType<IEmailInvoiceContainer>.NewInstance();
            emailInvoiceContainer.EmailInvoiceDetails = new List<IEmailDetails>();
            emailInvoiceContainer.CompanyName = _companyName;
            emailInvoiceContainer.EmailProperties = _commonEmailProperties;

            foreach (var emailDetailItem in emailDetails)
            {
                IEmailDetails details = ARLiveDynamicType<IEmailDetails>.NewInstance();

                // Every message in the container uses the same delivery option, taken from the
                // company profile.
                details.ContentDelivery = _companyDefaultEmailProfile.SendEmailOption;
                // EmailTo and Subject are trimmed here, so a null in either throws. The profile's
                // CC and reply-to addresses go in untrimmed, and the helper strips their trailing
                // whitespace and semicolons. It also uploads each existing attachment file before
                // the next item is processed.
                var message = OnlineEmailHelper.CreateOnlineEmailMessage(_context,
                                                     emailDetailItem.EmailTo.Trim(),
                                                     _companyDefaultEmailProfile.CctoEmail,
                                                     _companyDefaultEmailProfile.ReplyToEmail,
                                                     _companyDefaultEmailProfile.FromName,
                                                     emailDetailItem.Subject.Trim(),
                                                     emailDetailItem.Body,
                                                     emailDetailItem.ResourceType, emailDetailItem.Attachments);
                details.EmailMessage = message;
                details.Uid = emailDetailItem.Uid;
                // The same ResourceType is passed to the helper, which applies it only to the
                // item's first attachment.
                details.ResourceType = emailDetailItem.ResourceType;
                details.FormTemplateName = emailDetailItem.TemplateName;
                details.LayoutType = emailDetailItem.LayoutType;
                details.AttachmentFileName = emailDetailItem.FileName;
                details.DocumentNumber = emailDetailItem.DocumentNumber;
                emailInvoiceContainer.EmailInvoiceDetails.Add(details);

            }
            return emailInvoiceContainer;
        }
    }
}
