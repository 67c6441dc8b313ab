/*
 * Holds quotes as UI entities. The second constructor fills the list from the given quotes through
 * its base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleQuoteList : UIEntityList<UISaleQuote, ISaleQuote>
    {
        public UISaleQuoteList()
        {
        }

        public UISaleQuoteList(IEnumerable<ISaleQuote> quotes) : base(quotes)
        {
        }
    }
}
