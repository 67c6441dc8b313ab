/*
 * Loads the sales numbering settings into an editable record and writes the edits back. On
 * initialization it reads a new container from the context, keeps only the sequence types this
 * product shows, and gives each one a display name before injecting the record. On save it copies
 * the separate-numbering flag, and each sequence's DisplayID and Type, from the record into the
 * container being processed.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    public class SalesNumberingController : BaseControllerBusinessObject<IUISalesNumbering, UISalesNumbering>
    {
        public ISalesNumberingContext Context
        {
            get
            {
                // When the base context is some other type, a new SalesNumberingContext wrapper is
                // built on every read of this property.
                return base.Context is ISalesNumberingContext ? base.Context as ISalesNumberingContext : new SalesNumberingContext(base.Context);
            }
        }

        protected override void OnAfterInitializedController()
        {
            // Serves both as the set of sequence types that are kept and as the source of each
            // row's TypeName.
            var sequenceNameMap = new Dictionary<IdentifierSequenceEventType, string>
            {
                { IdentifierSequenceEventType.SalesOrder, "Sales Order" },
                { IdentifierSequenceEventType.SalesQuote, "Sales Quote" },
                { IdentifierSequenceEventType.SalesInvoice, "Invoice" }
            };

            // For these two products SalesOrder is dropped, so a container holding SalesOrder,
            // SalesQuote and SalesInvoice yields two rows, "Sales Quote" and "Invoice", in
            // container order.
            if (Context.ProductCode == Huxley.API.Configuration.ProductCode.AccountBooks || Context.ProductCode == Huxley.API.Configuration.ProductCode.AccountRight)
            {
                sequenceNameMap.Remove(IdentifierSequenceEventType.SalesOrder);
            }

            var salesNumberingContainer = Context.GetNewContainerObject();

            // A null Sequences list gives an empty row list rather than null, so later code can
            // loop over DataRecord.Sequences.
            var dataRecord = new UISalesNumbering
            {
                UseSeparateNumbering = salesNumberingContainer.UseSeparateNumbering,
                Sequences = salesNumberingContainer.Sequences != null ? salesNumberingContainer.Sequences.Where(s => sequenceNameMap.Keys.Contains(s.Type)).Select(s => new UISalesSequence
                {
                    DisplayID = s.DisplayID,
                    Type = s.Type,
                    TypeName = sequenceNameMap[s.Type],
                    ValidationError = string.Empty
                }).ToList() : new List<UISalesSequence>()
            };

            InvokeInjectDataRecord(dataRecord);

            base.OnAfterInitializedController();
        }

        protected override void SetContainerWithObjectsToProcess(Huxley.API.Core.IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var salesNumberingContainer = container as ISalesNumberingContainer;

            if (salesNumberingContainer == null)
                return;

            // Only DisplayID and Type go back to the container; TypeName and ValidationError stay
            // on the UI rows.
            var sequences = new List<ISalesSequence>();

            foreach (var sequence in this.DataRecord.Sequences)
            {
                sequences.Add(new SalesSequence()
                {
                    DisplayID = sequence.DisplayID,
                    Type = sequence.Type
                });
            }

            salesNumberingContainer.UseSeparateNumbering = this.DataRecord.UseSeparateNumbering;
            // The container's list is replaced outright, so afterwards it holds just the rows that
            // were in the record.
            salesNumberingContainer.Sequences = sequences;
        }

    }
}
