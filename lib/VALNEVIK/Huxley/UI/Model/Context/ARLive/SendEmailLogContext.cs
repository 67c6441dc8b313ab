/*
 * Answers the sent e-mail log query by creating the log service through the base context. It asks
 * that service for the e-mails sent between the container's from and to UTC times.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class SendEmailLogContext : UIContext, ISendEmailLogContext
    {
        public SendEmailLogContext(IUIContext session) : base(session)
        {
        }

        public IEnumerable<ISentEmailLogProjection> GetEmailLogProjections(ISentEmailLogContainer container)
        {
            // A new service is created on each call rather than kept between calls.
            return CreateService<ISentEmailLogService>().GetSentEmails(container.FromUtcDateTime, container.ToUtcDateTime);
        }
    }
}
