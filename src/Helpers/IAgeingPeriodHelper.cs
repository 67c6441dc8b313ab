/*
 * Builds caption text for four ageing periods. Every method takes the same three inputs: whether
 * the ageing method is term-based, the company preferences, and an as-of date. A caption can
 * therefore depend on all three.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IAgeingPeriodHelper
    {
        string GetAgeingPeriod1Caption(bool isTermMethod, IUICompanyPreferences companyPreferences, DateTime asOfDate);
        string GetAgeingPeriod2Caption(bool isTermMethod, IUICompanyPreferences companyPreferences, DateTime asOfDate);
        string GetAgeingPeriod3Caption(bool isTermMethod, IUICompanyPreferences companyPreferences, DateTime asOfDate);
        string GetAgeingPeriod4Caption(bool isTermMethod, IUICompanyPreferences companyPreferences, DateTime asOfDate);
    }
}
