/*
 * Wraps an auto-build record for binding. QuantityBuilt reads and writes straight through to the
 * wrapped object and raises a change notice on each set. Components returns the wrapped object's
 * own list rather than a wrapper list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItemAutoBuild : UIObject<IItemAutoBuild>
    {
        public UIItemAutoBuild()
        {
        }

        public UIItemAutoBuild(IItemAutoBuild autoBuild) : base(autoBuild)
        {
        }

        public double QuantityBuilt
        {
            get { return BusinessObject.QuantityBuilt; }
            set { BusinessObject.QuantityBuilt = value; OnPropertyChanged(nameof(QuantityBuilt)); }
        }

        /// <summary>The components one build takes.</summary>
        public IList<IItemAutoBuildComponent> Components => BusinessObject.Components;
    }
}
