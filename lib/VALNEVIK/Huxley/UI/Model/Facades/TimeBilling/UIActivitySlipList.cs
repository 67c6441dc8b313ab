using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    /// <summary>Activity slips edited as rows; a new row is a slip of the list's card on the list's date.</summary>
    public class UIActivitySlipList : UIEntityList<UIActivitySlip, IActivitySlip>
    {
        public UIActivitySlipList()
        {
        }

        public UIActivitySlipList(IEnumerable<IActivitySlip> slips) : base(slips)
        {
        }

        public int CardId { get; set; }

        public DateTime SlipDate { get; set; }

        /// <summary>The slip is numbered when it is stored.</summary>
        protected override object AddNewCore()
        {
            var slip = Context.CreateService<IIntActivitySlipService>().GetNewItem();
            slip.SlipID = null;
            slip.ProviderCardId = CardId;
            slip.Date = SlipDate;
            var model = CreateUIModel(slip);
            Add(model);
            return model;
        }
    }
}
