/*
 * Declares filtering of sent-email log projections by date range and resource types. The result is
 * kept in a settable property.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;

namespace VALNEVIK.Huxley.UI.Controllers.SmartEmail
{
	public interface ISentEmailLogFilterHandler
	{
		IEnumerable<ISentEmailLogProjection> ProjectionFilterResult { get; set; }
		/// <summary>
		/// Returns nothing. Both dates are nullable, and the filter takes an array of resource
		/// types.
		/// </summary>
		void FilterRecord(DateTime? dateFrom, DateTime? dateTo, EmailResourceType[] filter, ISendEmailLogContext context);
	}
}
