/*
 * Loads one card's aged analysis from the ageing method, the lengths in days of the first three
 * age periods, how monthly periods are identified and an as-of date, and exposes an AgedAnalysis.
 */
using System;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    public interface IAgedTransactionsAnalysisContainerService : IServiceBase
    {
        IAgedAnalysis AgedAnalysis { get; }
        void LoadCardAnalysis(int cardId, bool isTermMethod, bool useDailyAgeing, int daysInFirstAgePeriod, int daysInSecondAgePeriod, int daysInThirdAgePeriod, PreferencesIdentifyMonthlyAgeingPeriodsBy identifyAgeBy, DateTime asOfDate);
    }
}
