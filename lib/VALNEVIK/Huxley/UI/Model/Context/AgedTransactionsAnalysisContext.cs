/*
 * Loads a card's aged receivables or payables analysis into the analysis service and returns that
 * service. The ageing is based on the company's ageing preferences and on the client's current
 * date. Cached sets can be cleared by type before the analysis is loaded again.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of a card's aged receivables or payables analysis.</summary>
    public class AgedTransactionsAnalysisContext : UIContext, IAgedTransactionsAnalysisContext
    {
        public AgedTransactionsAnalysisContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public AgedTransactionsAnalysisContext(IUIContext session) : base(session)
        {
        }

        public void ResetCachedObjects(SetType setType)
        {
            ClearCache(setType);
        }

        /// <summary>The card's open transactions aged as of today under the company's ageing preferences.</summary>
        public IAgedTransactionsAnalysisContainerService GetCardAgedTransactionsAnalysis(int cardId, CardType cardType, bool isTermMethod)
        {
            // The service is requested on each call and returned loaded, so callers read the
            // analysis from it rather than from this context.
            var service = CreateService<IAgedTransactionsAnalysisContainerService>();
            var preferences = CompanyPreferences;
            // The ageing is measured from the client's today, so the same transactions age
            // differently on a later day. Daily or month-number ageing and the three period
            // lengths all come from the company preferences.
            service.LoadCardAnalysis(cardId, isTermMethod, preferences.UseDailyAgeing, preferences.DaysInFirstAgePeriod,
                preferences.DaysInSecondAgePeriod, preferences.DaysInThirdAgePeriod, preferences.IdentifyAgeByMonthNumber, DateUtility.TodayForClient());
            return service;
        }
    }
}
