/*
 * Turns a plain email body into an HTML invoice email with online view and pay links, but only for
 * invoices, when online payments are registered and a feature flag is on; in every other case the
 * body passes through unchanged. PrepareHTMLBody checks those conditions, GetOnlineInvoiceCopyLink
 * asks the Popeye service for the links, and PrepareHTMLInvoiceBody renders the result. The base
 * rendering returns the body text as it is, and subclasses override it to apply a template.
 * EmailBodyInformation is the caller's input, and EmailContentParam carries what the renderer
 * needs.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Popeye;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class EmailBodyHelper
    {
        private readonly IUIContext _context;
        /// <summary>
        /// Only these four layouts are mapped; if FormName is empty and LayoutType is any other
        /// value, the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<LayoutType, CompanyDefaultFormType> _mapLayoutToDefaultForm =
            new Dictionary<LayoutType, CompanyDefaultFormType>()
            {
                { LayoutType.ProfessionalInvoice, CompanyDefaultFormType.ProfessionalInvoice },
                { LayoutType.ServiceInvoice, CompanyDefaultFormType.ServiceInvoice },
                { LayoutType.ProductInvoice, CompanyDefaultFormType.ProductInvoice },
                { LayoutType.ItemsInvoice, CompanyDefaultFormType.ItemsAndHoursInvoice }
            };

        /// <summary>
        /// When this is set, the service is used instead of one created from the context.
        /// </summary>
        public IPopeyeService PopeyeService { get; set; }

        public EmailBodyHelper(IUIContext context)
        {
            _context = context;
        }

        public string PrepareHTMLBody(EmailBodyInformation emailBodyInfo)
        {
            if (emailBodyInfo.EmailResourceType == EmailResourceType.Invoice
                && _context.OnlineRegistration.OnlinePaymentsRegistrationStatus != OnlinePaymentsRegistrationStatus.None
                && _context.FeatureIsEnabled(Features.ReplaceOutlookInvoiceEmailLinkWithTemplate, showWarning: false))
            {
                // The service call runs only after all three checks pass, so other emails never
                // contact the service.
                IOnlineInvoiceCopyLink onlineInvoiceCopyLink = GetOnlineInvoiceCopyLink(emailBodyInfo);

                // A pay button is offered only when the caller allows it and the service reports
                // payment details; otherwise the email shows a view link only.
                var canPayInvoice = emailBodyInfo.CanPayInvoice && onlineInvoiceCopyLink.HasPaymentDetails;
                return PrepareHTMLInvoiceBody(new EmailContentParam {
                    EmailBody = emailBodyInfo.EmailBody,
                    CompanyName = _context.Company.CompanyName,
                    ViewUrl = onlineInvoiceCopyLink.ViewInvoiceLink,
                    PayUrl = onlineInvoiceCopyLink.PayNowLink,
                    CanPayInvoice = canPayInvoice,
                });
            }

            return emailBodyInfo.EmailBody;
        }

        private IOnlineInvoiceCopyLink GetOnlineInvoiceCopyLink(EmailBodyInformation emailBodyInfo)
        {
            var popeyeService = this.PopeyeService ??
                _context.CreateService<IPopeyeService>(false);

            var parameters = new PopeyeAPIOnlineInvoiceCopyLinkInfo() { InvoiceNumber = emailBodyInfo.InvoiceNumber };
            // An explicit form name takes precedence; the layout's default form type is used only
            // when no name is given.
            if (string.IsNullOrEmpty(emailBodyInfo.FormName))
            {
                parameters.DefaultFormType = _mapLayoutToDefaultForm[emailBodyInfo.LayoutType];
            }
            else
            {
                parameters.FormName = emailBodyInfo.FormName;
            }

            IOnlineInvoiceCopyLink onlineInvoiceCopyLink = popeyeService.GetOnlineInvoiceCopyLink(parameters);
            // A null result throws HuxleyPopeyeServiceException instead of producing an email with
            // empty links.
            if (onlineInvoiceCopyLink == null)
            {
                throw new VALNEVIK.Huxley.API.HuxleyPopeyeServiceException(VALNEVIK.Huxley.API.ExceptionCodes.GettingInvoiceOnlineTransactionException);
            }

            return onlineInvoiceCopyLink;
        }

        protected virtual string PrepareHTMLInvoiceBody(EmailContentParam emailContentParam)
        {
            // The base version adds no HTML and returns the body unchanged; OutlookBodyHelper
            // overrides it.
            return emailContentParam.EmailBody;
        }
    }

    /// <summary>
    /// Represents the email body information.
    /// </summary>
    public class EmailBodyInformation
    {
        /// <summary>
        /// The email body.
        /// </summary>
        public string EmailBody { get; set; }

        /// <summary>
        /// The email resource type.
        /// </summary>
        public EmailResourceType EmailResourceType { get; set; }

        public LayoutType LayoutType { get; set; }
        
        /// <summary>
        /// This selects the invoice whose online copy links are requested.
        /// </summary>
        public int InvoiceNumber { get; set; }

        /// <summary>
        /// When this is empty, LayoutType picks the default form type instead.
        /// </summary>
        public string FormName { get; set; }

        /// <summary>
        /// This is only a request; the pay link also needs payment details from the service.
        /// </summary>
        public bool CanPayInvoice { get; set; }
    }
    public class EmailContentParam
    {
        public string EmailBody { get; set; }
        public string CompanyName { get; set; }
        public string ViewUrl { get; set; }
        public string PayUrl { get; set; }
        public bool CanPayInvoice { get; set; }
    }
}
