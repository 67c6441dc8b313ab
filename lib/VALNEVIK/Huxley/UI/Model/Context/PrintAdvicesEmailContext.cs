using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.DTO;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the remittance advice screens: money spent and bills paid that are marked to
    /// have their advice printed or e-mailed, of the kind asked for (a payment out of an account that
    /// makes bank files is electronic, any other a cheque; on the e-mail tab a bill payment is BPay).
    /// Printing or sending the ticked advices marks them done. This is the e-mail tab's session; the
    /// printing tab's is PrintAdvicesPrintingContext.
    /// </summary>
    public class PrintAdvicesEmailContext : ContainerProcessContext<IPrintAdvicesEmailContainer>, IPrintAdvicesEmailContext
    {
        private string _formTemplateName;

        public PrintAdvicesEmailContext(IUIContext session) : base(session)
        {
            Container = new PrintAdvicesEmailContainer();
        }

        public virtual bool IsPrintAdvicesEmailContext => true;

        /// <summary>Once the list was loaded anew (which resets the container), what is printed or e-mailed is saved in a new one.</summary>
        protected override IPrintAdvicesEmailContainer ContainerToProcess()
        {
            return Container ?? (Container = new PrintAdvicesEmailContainer());
        }

        /// <summary>Reads the cards and other cached rows again, so addresses changed elsewhere are used.</summary>
        public void ResetCachedObjects()
        {
            RefreshCache();
        }

        public IPrintAdvicesEmailContainer GetPrintAdvicesBothContainer(PrintAdvicesFilterDTO emailFilter, PrintAdvicesFilterDTO printFilter)
        {
            _formTemplateName = printFilter.FormTemplateName;
            var cards = Database.Table<Card>().ToDictionary(c => c.Id);
            // The screens list the container answered; the one saved starts with nothing done.
            Container = new PrintAdvicesEmailContainer();
            return new PrintAdvicesEmailContainer
            {
                PrintAdvicesSummary = Payments(DocumentAction.Print, printFilter.PaymentType)
                    .Select(p => (IPrintAdvicesSummary)new PrintAdvicesEmailSummary { Id = p.Id, ChequeNumber = p.EventId, Date = p.DateOccurred, Payee = p.CardId.HasValue && cards.ContainsKey(p.CardId.Value) ? cards[p.CardId.Value].Name : null, Amount = p.PaidAmount })
                    .ToList(),
                PrintAdvicesEmail = Payments(DocumentAction.Email, emailFilter.PaymentType)
                    .Where(p => p.CardId.HasValue && cards.ContainsKey(p.CardId.Value))
                    .Select(p => (IPrintAdvicesEmailSummary)EmailSummary(p, cards[p.CardId.Value]))
                    .ToList()
            };
        }

        /// <summary>
        /// Money spent and bills paid marked for the advice to be delivered so, of the kind asked for, oldest first; a bill
        /// payment is read into the shape of money spent. Bill payments are the e-mail tab's BPay (src's IsCurrentSelectionPayBill);
        /// on the printing tab they are of the kind their account makes them, as money spent is.
        /// </summary>
        private IEnumerable<CashPayment> Payments(DocumentAction action, PaymentTypeFilter paymentType)
        {
            var electronic = Database.Table<Account>().Where(a => a.CreateBankFile).Select(a => (int?)a.Id).ToList();
            bool OfKind(int? accountId) => paymentType == PaymentTypeFilter.All
                                           || paymentType == PaymentTypeFilter.Cheque && !electronic.Contains(accountId)
                                           || paymentType == PaymentTypeFilter.EFT && electronic.Contains(accountId);
            var bills = Database.Table<PayBillEvent>()
                .Where(p => p.RemittanceStatus == action && (action == DocumentAction.Email ? paymentType == PaymentTypeFilter.All || paymentType == PaymentTypeFilter.BPay : OfKind(p.AccountId)))
                .Select(p => new CashPayment { Id = p.Id, EventId = p.EventId, DateOccurred = p.DateOccurred, AccountId = p.AccountId, CardId = p.CardId, PaidAmount = p.Amount.Value, UID = p.UID });
            return Database.Table<CashPayment>()
                .Where(p => p.RemittanceStatus == action && OfKind(p.AccountId))
                .Concat(bills)
                .OrderBy(p => p.DateOccurred).ThenBy(p => p.EventId);
        }

        private static PrintAdvicesEmailSummary EmailSummary(CashPayment payment, Card card)
        {
            System.Func<int, string> email = location => card.Addresses.TryGetValue(location, out var address) ? address?.Email : null;
            return new PrintAdvicesEmailSummary
            {
                Id = payment.Id,
                CardId = card.Id,
                Uid = payment.UID,
                ChequeNumber = payment.EventId,
                Date = payment.DateOccurred,
                Payee = card.Name,
                Amount = payment.PaidAmount,
                EmailAddress1 = email(1),
                EmailAddress2 = email(2),
                EmailAddress3 = email(3),
                EmailAddress4 = email(4),
                EmailAddress5 = email(5),
                RemittanceStatusDefaultEmail = card.PaymentDetails?.Email
            };
        }

        /// <summary>Sent advices (e-mail tab) or printed ones (printing tab) are marked done; printing prints them on the chosen form.</summary>
        protected override object SaveContainer(IPrintAdvicesEmailContainer container)
        {
            var done = IsPrintAdvicesEmailContext
                ? container.PrintAdvicesEmail.Select(s => s.Id).ToList()
                : container.PrintAdvicesSummary.Select(s => s.Id).ToList();
            if (!IsPrintAdvicesEmailContext && container.PrintingDocumentAction == DocumentAction.Printing && done.Any())
            {
                var form = new FormTemplateDefinition { FormTemplateName = _formTemplateName ?? "Remittance Advice" };
                Printer.Print(Database.FilePath, form, done.Select(id => new FormPrintingParams(id)).ToList());
            }
            foreach (var payment in Database.Table<CashPayment>().Where(p => done.Contains(p.Id)))
            {
                payment.RemittanceStatus = DocumentAction.None;
            }
            Database.Table<PayBillEvent>().Where(p => done.Contains(p.Id)).ToList().ForEach(p => p.RemittanceStatus = DocumentAction.None);
            Database.Save();
            container.PrintAdvicesEmail = new List<IPrintAdvicesEmailSummary>();
            container.PrintAdvicesSummary = new List<IPrintAdvicesSummary>();
            return done;
        }
    }
}
