/*
 * Describes aged-analysis behaviour keyed by an integer ageing method id. It maps ids to names,
 * tells whether an id is a term method, gives series colours, and opens a transaction form for one
 * aged item. IsTermMethod yields the same kind of flag that the exposed helper's caption methods
 * take.
 */
using System.Collections.Generic;
using System.Drawing;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Controllers.Helpers;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public interface IAgedAnalysisBehavior
    {
        IDictionary<int, string> AgeingMethods { get; }
        bool IsTermMethod(int methodId);
        Color[] GetSeriesColor(int methodId);
        void LaunchTransactionForm(UIAgedTransactionItem item);
        IAgeingPeriodHelper AgeingHelper { get; }
    }
}
