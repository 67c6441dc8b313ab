/*
 * A read-only row of the activity log that passes each field of the wrapped summary straight
 * through. Amount is taken as stored and is not worked out here from UnitCount and Rate.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIActivityLogSummary : UIObject<IActivityLogSummary>
    {
        public UIActivityLogSummary()
        {
        }

        public UIActivityLogSummary(IActivityLogSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string SlipID => BusinessObject.SlipID;

        public DateTime Date => BusinessObject.Date;

        public string ActivityName => BusinessObject.ActivityName;

        public string CustomerName => BusinessObject.CustomerName;

        public decimal UnitCount => BusinessObject.UnitCount;

        public decimal Rate => BusinessObject.Rate;

        public decimal Amount => BusinessObject.Amount;

        public string Notes => BusinessObject.Notes;
    }
}
