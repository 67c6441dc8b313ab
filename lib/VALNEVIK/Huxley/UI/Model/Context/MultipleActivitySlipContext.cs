/*
 * Loads one card's activity slips for a date range, together with every activity, into a container
 * the screen edits, and saves the edited slips back. GetContainerObject must run first: it sets
 * the Container that the base class keeps. SaveContainer receives the container when the session
 * is saved, and writes each slip through the activity slip service.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the multiple activity slips screen: a card's slips of a period, saved together.</summary>
    public class MultipleActivitySlipContext : ContainerProcessContext<IMultipleActivitySlipContainer>, IMultipleActivitySlipContext
    {
        public MultipleActivitySlipContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public MultipleActivitySlipContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The slips the card provided between the two dates (inclusive), oldest first, and all activities.</summary>
        public IMultipleActivitySlipContainer GetContainerObject(int cardId, DateTime dateFrom, DateTime dateTo)
        {
            // Both sides are cut to their date part, so the time of day is ignored. A slip stamped
            // 15:30 on dateTo is still included. Ties on the same date are broken by SlipID, which
            // keeps the order stable from one load to the next.
            var slips = CreateService<IIntActivitySlipService>().GetActivitySlipByCardId(cardId)
                .Where(s => s.Date.Date >= dateFrom.Date && s.Date.Date <= dateTo.Date)
                .OrderBy(s => s.Date).ThenBy(s => s.SlipID).ToList();
            // The result is kept in the base class's Container as well as returned, so the later
            // save works on this same object.
            Container = new MultipleActivitySlipContainer(slips, CreateService<IIntActivityService>().GetAllItems().ToList());
            return Container;
        }

        protected override object SaveContainer(IMultipleActivitySlipContainer container)
        {
            var service = CreateService<IIntActivitySlipService>();
            // Each slip is inserted or updated according to its IsNew flag. The same list the
            // screen edited is returned as the saved result.
            foreach (var slip in container.ActivitySlipSummary)
            {
                if (slip.IsNew)
                {
                    service.InsertItem(slip);
                }
                else
                {
                    service.UpdateItem(slip);
                }
            }
            return container.ActivitySlipSummary;
        }
    }
}
