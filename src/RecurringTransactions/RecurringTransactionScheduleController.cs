/*
 * Builds value-and-label lists for two enums, schedule frequency and recurring-schedule alert
 * options, pairing each member with text localised for the inherited ProductProfile. Both methods
 * follow the same steps. Each reads ComplianceRegion first, then walks the enum values and returns
 * a new list on every call, so callers may change the result freely.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Decorators;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleController : BaseController
    {
        /// <summary>
        /// Returns one entry per value that Enum.GetValues yields, in the order it yields them,
        /// with the enum value as Key and its localised text as Value.
        /// </summary>
        public List<KeyValuePair<ScheduleFrequency, string>> GetFrequencyList()
        {
            // Evaluates the inherited ComplianceRegion getter and discards the result. Nothing
            // later in the method reads it.
            _ = ComplianceRegion;
            List<KeyValuePair<ScheduleFrequency, string>> list = new List<KeyValuePair<ScheduleFrequency, string>>();
            // Enum.GetValues returns the members sorted by underlying value, not by declaration
            // order, so the list follows that sort.
            foreach (object val in Enum.GetValues(typeof(ScheduleFrequency)))
            {
                // Each boxed value is cast back to the enum for the key and to Enum for the
                // GetLocalisedText extension, which takes the current ProductProfile.
                list.Add(new KeyValuePair<ScheduleFrequency, string>((ScheduleFrequency)val, ((Enum)val).GetLocalisedText(ProductProfile)));
            }
            return list;
        }

        public List<KeyValuePair<RecurringScheduleAlertOptions, string>> GetAlertOptionsList()
        {
            // Same discarded read as in GetFrequencyList, done before the list is built.
            _ = ComplianceRegion;
            List<KeyValuePair<RecurringScheduleAlertOptions, string>> list = new List<KeyValuePair<RecurringScheduleAlertOptions, string>>();
            foreach (object val in Enum.GetValues(typeof(RecurringScheduleAlertOptions)))
            {
                list.Add(new KeyValuePair<RecurringScheduleAlertOptions, string>((RecurringScheduleAlertOptions)val, ((Enum)val).GetLocalisedText(ProductProfile)));
            }
            return list;
        }

    }
}
