/*
 * Creates, numbers, totals and checks purchase quotes in the same way as purchase orders, through
 * the same PurchaseRules. New quotes and lines are built here. On insert and update, Prepare fills
 * the number, Uid, due date, line numbers and totals before the base store takes over, and
 * Validate hands the checks to Check. NextNumber reads only the stored quotes, so quotes are
 * numbered among themselves. Unlike orders, quotes have no delete check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Purchase quotes: numbered and totalled when saved; they post nothing.</summary>
    public class PurchaseQuoteService : StoreService<IPurchaseQuote, PurchaseQuote>, IIntPurchaseQuoteService
    {
        /// <summary>Records how the purchases were sent to the supplier.</summary>
        public void UpdateDocumentAction(IEnumerable<int> purchaseIds, DocumentAction documentAction)
        {
            // Only stored quotes whose Id is listed change; unknown ids are skipped, and one Save
            // writes them all.
            foreach (var record in Records.Where(r => purchaseIds.Contains(r.Id)))
            {
                record.DocumentAction = documentAction;
            }
            Database.Save();
        }

        public PurchaseQuoteService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IPurchaseQuote GetNewItem()
        {
            // Dated and due today with a fresh Uid; the number is left blank for Prepare to fill.
            return new PurchaseQuote { DateOccurred = DateTime.Today, DueDate = DateTime.Today, Uid = Guid.NewGuid() };
        }

        public string GetNextEventId()
        {
            // This is a preview only; nothing is reserved until a quote carrying the number is
            // saved.
            return PurchaseRules.NextNumber(Records);
        }

        /// <summary>Miscellaneous purchases are numbered with the others.</summary>
        public string GetNextMiscEventId()
        {
            return GetNextEventId();
        }

        public IPurchaseQuoteItemLine GetNewItemLine()
        {
            return new PurchaseItemLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseQuoteHeaderLine GetNewHeaderLine()
        {
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.Header };
        }

        public IPurchaseQuoteSubTotalLine GetNewSubTotalLine()
        {
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.SubTotal };
        }

        /// <summary>The freight line, on the linked freight expense account.</summary>
        public IPurchaseQuoteFreightLine GetNewFreightLine()
        {
            // Uses the default purchase freight account; with none set, the line has no account.
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.Freight, Description = "Freight", AccountId = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.PurchaseFreight)?.AccountId };
        }

        public IPurchaseQuoteMiscellaneousLine GetNewMiscellaneousLine()
        {
            return new PurchaseMiscellaneousLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseQuoteProfessionalLine GetNewProfessionalLine()
        {
            return new PurchaseProfessionalLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseQuoteFinancialLine GetNewLine()
        {
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public override IPurchaseQuote InsertItem(IPurchaseQuote item, out IEnumerable<IValidationResult> results)
        {
            // Prepare runs first so the number and totals are filled; EventId then follows the
            // number Prepare may just have given.
            PurchaseRules.Prepare(Database, (PurchaseQuote)item, Records);
            ((PurchaseQuote)item).EventId = ((PurchaseQuote)item).PurchaseNumber;
            return base.InsertItem(item, out results);
        }

        public override IPurchaseQuote UpdateItem(IPurchaseQuote item, out IEnumerable<IValidationResult> results)
        {
            // Line amounts are recomputed from quantity and price on every update whenever both
            // are non-zero.
            PurchaseRules.Prepare(Database, (PurchaseQuote)item, Records);
            return base.UpdateItem(item, out results);
        }

        protected override IEnumerable<IValidationResult> Validate(IPurchaseQuote item)
        {
            // Same checks as orders: a supplier, a date, a line with an amount, and a warning for
            // a number already used.
            return PurchaseRules.Check(Database, (PurchaseQuote)item, Records);
        }
    }
}
