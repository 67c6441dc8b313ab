/*
 * Loads the identifier tags held in an identifier container and exposes them as a cached
 * UIIdentifier view. It also copies edited tags back into the container for saving. Resetting data
 * clears the cached view and the context's container together, so the next read of Identifiers
 * rebuilds it from a fresh DataList.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core.Lookup;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.UISupport;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Identifiers;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Identifiers
{
    public class IdentifierController : BaseControllerRootEntity<ITagService, ITag, UITagList, UITag>
    {
        /// <summary>
        /// When the base context is not already an IdentifierContext, each read wraps it in a new
        /// IdentifierContext.
        /// </summary>
        public new IdentifierContext Context => base.Context as IdentifierContext ?? new IdentifierContext(base.Context);

        private UIIdentifier _identifier;


        protected override void OnResetData(bool repopulateOnly)
        {
            // Cleared first so that Identifiers is rebuilt from the repopulated list rather than
            // the old one.
            _identifier = null;
            base.OnResetData(repopulateOnly);
            Context.ResetContainer();
        }

        protected override IEnumerable<ITag> GetDataObjectList()
        {
            var identifierContainer = Context.GetIdentifierContainerObject();
            return (identifierContainer == null) ? null : identifierContainer.IdentifierList;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            var identifierContainer = container as IIdentifierContainer;
            if (identifierContainer == null)
                return;
            if (identifierContainer.IdentifierList == null)
                return;
            // Note: Be sure to clear the IdentifierList before adding items to it, to avoid duplicate 
            // records with the same PrimaryKeyGuid!
            identifierContainer.IdentifierList.Clear();
            // Only dirty tags that can be saved reach the container, and their local validation
            // results are appended to results for the caller to check.
            foreach (UITag t in DataList.OfType<UITag>().Where(t => t.IsDirty))
            {
                if (t.CanPerformSave)
                {
                    identifierContainer.IdentifierList.Add(t.BusinessObject);
                    var v = t.BusinessObject as IUIValidatableLocal;
                    if (v != null)
                        results.AddRange(v.ValidationResultsLocal());
                }
            }
        }

        public void RefreshIdentifiers()
        {
            // Does nothing when the list has not been loaded yet.
            if (IsDataListLoaded)
                ResetData();
        }
        /// <summary>
        /// Built once from DataList and reused until OnResetData clears it.
        /// </summary>
        public UIIdentifier Identifiers => _identifier ?? (_identifier = new UIIdentifier(DataList));

        public UICardIdentifier GetIdentifiersForCard(UICard card)
        {
            return new UICardIdentifier(Identifiers, card);
        }

        public string UpdateCheckBoxStringValueForLetter(bool @checked, string letter, string input)
        {
            // Example: checked with letter "B" and input "A" returns "AB"; unchecked returns "A"
            // unchanged.
            if (@checked)
                input += letter;
            return input;
        }
    }
}
