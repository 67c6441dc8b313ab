/*
 * Fetches sent-email log projections for a date range from the context and keeps only those whose
 * type is in the given filter. The result is stored in ProjectionFilterResult for the caller to
 * read after FilterRecord returns.
 */
namespace VALNEVIK.Huxley.UI.Controllers.SmartEmail
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.Huxley.API.ApplicationServices.Container;
    using VALNEVIK.Huxley.API.Entities.Notification;
    using VALNEVIK.Huxley.API.Projections;
    using VALNEVIK.Huxley.UI.Model.Context.ARLive;
    using VALNEVIK.Huxley.Utilities;

    public class SentEmailLogFilterHandler : ISentEmailLogFilterHandler
    {
        public IEnumerable<ISentEmailLogProjection> ProjectionFilterResult { get; set; }

        public void FilterRecord(DateTime? dateFrom, DateTime? dateTo, EmailResourceType[] filter, ISendEmailLogContext context)
        {
            if (!dateFrom.HasValue)
                throw new ArgumentNullException("dateFrom");
            if (!dateTo.HasValue)
                throw new ArgumentNullException("dateTo");

            var emailContainer = ARLiveDynamicType<ISentEmailLogContainer>.NewInstance();
            IEnumerable<ISentEmailLogProjection> result=null;
            // The start is cut to midnight and the end is taken to its day's end via DateUtility,
            // then both become UTC; ToUniversalTime treats values of unspecified kind as local
            // time.
            emailContainer.FromUtcDateTime = dateFrom.Value.Date.ToUniversalTime();
            emailContainer.ToUtcDateTime = DateUtility.GetEndOfDay(dateTo.Value.Date).ToUniversalTime();
            result = context.GetEmailLogProjections(emailContainer);
            if (result == null)
                return;
            result = result.Where(x => filter.Contains(x.EmailType));
            // ToList runs the filter once, so later reads reuse the same list.
            ProjectionFilterResult = result.ToList();
        }
    }
}
