/*
 * Assembles an online email container from a company's default send-email profile plus message
 * details set through chained With calls, each returning the same builder. Build merges these with
 * the profile's CC address, reply-to address and sender name into a message via OnlineEmailHelper,
 * and copies the profile's delivery option onto the container.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.SendEmail;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Extensions;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class OnlineEmailContainerBuilder
    {
        public OnlineEmailContainerBuilder(ICompanySendEmailProfile profile, IUIContext context)
        {
            _companyDefaultEmailProfile = profile;
            _context = context;
        }

        public OnlineEmailContainerBuilder WithEmail(string emailAddress)
        {
            _emailAddress = emailAddress;
            return this;
        }

        public OnlineEmailContainerBuilder WithSubject(string subject)
        {
            _subject = subject;
            return this;
        }

        public OnlineEmailContainerBuilder WithBody(string body)
        {
            _body = body;
            return this;
        }

        public OnlineEmailContainerBuilder WithAttachments(IEnumerable<IAttachmentContent> attachments)
        {
            _attachments = attachments;
            return this;
        }

        public OnlineEmailContainerBuilder WithResourceType(EmailResourceType resourceType)
        {
            _resourceType = resourceType;
            return this;
        }

        /// <summary>
        /// The profile is checked here rather than in the constructor, so a null profile fails only
        /// when Build is called; any With call left out passes null, or the enum default for the
        /// resource type.
        /// </summary>
        public IEmailContainer Build()
        {
            if (_companyDefaultEmailProfile == null)
                throw new ArgumentException("Company email profile is null");

            var container = ARLiveDynamicType<IEmailContainer>.NewInstance();

            var emailMessage = OnlineEmailHelper.CreateOnlineEmailMessage(_context, _emailAddress, _companyDefaultEmailProfile.CctoEmail, _companyDefaultEmailProfile.ReplyToEmail, 
                _companyDefaultEmailProfile.FromName, _subject, _body, _resourceType, _attachments);
            container.EmailMessage = emailMessage;
            container.ContentDelivery = _companyDefaultEmailProfile.SendEmailOption;
            return container;
        }

        /// <summary>
        /// Each message field stays unset until its With method runs, and calling one twice keeps
        /// the later value.
        /// </summary>
        private string _emailAddress;
        private string _subject;
        private string _body;
        private EmailResourceType _resourceType;
        private IEnumerable<IAttachmentContent> _attachments;
        private readonly ICompanySendEmailProfile _companyDefaultEmailProfile;
        private readonly IUIContext _context;

    }
}
