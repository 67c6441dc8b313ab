/*
 * Loads contact log summaries for the card in the parent controller's filter, with UseWorker set
 * so loading goes through DoWork. Each load reads the parent's current ListFilter, so a filter set
 * with SetFilter is applied on the next load.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class ContactLogControllerView : SimplePresentationController<IPresentationCardFileService,
        UIContactLogSummary, IContactLogSummary>
    {
        private ContactLogController _parentController;

        internal ContactLogControllerView(ContactLogController parent)
            : base(parent.Context, typeof(ICard), typeof(IContactLog))
        {
            _parentController = parent;
            UseWorker = true;
        }
        protected override void DoWork(DoWorkEventArgs e)
        {
            if (_parentController.ListFilter != null && _parentController.ListFilter.Card != null)
            {
                // Because && binds tighter than ||, an entry passes when it falls in the range or
                // when UseDateFilter is false. The range runs from the start of the FromDate day
                // to the end of the ToDate day, so times stored on either date do not cut off
                // entries.
                e.Result = ObjectService.GetContactLogSummaryByCard(_parentController.ListFilter.Card.Id)
                   .Where(a => a.ContactDate >= _parentController.ListFilter.FromDate.Date &&
                                   a.ContactDate <= _parentController.ListFilter.ToDate.GetEndOfDay() ||
                                   !_parentController.ListFilter.UseDateFilter)
                   .OrderByDescending(x => x.ContactDate);
            }
            else
            {
                // With no filter card, the result is an empty list rather than null.
                e.Result = new List<IContactLogSummary>();
            }
        }
    }
}
