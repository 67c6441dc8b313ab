/*
 * Lists customers owing, or suppliers owed, at a statement date, and prints or records e-mail text
 * for the ones ticked. GetPrintEmailStatement stores each tab's statement type in the session
 * store and keeps the form name. It rebuilds Container through NewContainer and returns a separate
 * container filled by Statements and EmailStatements. Statements sums open balances from sale
 * events or bills up to the date. SaveContainer then saves the chosen layout property and each
 * card's e-mail subject and body, clears both lists, and prints the ticked cards on the kept form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the statements screens. Customers are listed with what they owe at the
    /// statement date (a brief statement lists every customer owing; an overdue one those with
    /// invoices past due), and on the e-mail tab the customers owing or the suppliers owed on
    /// bills; saving prints the ticked customers' statements on the chosen form and
    /// keeps the statement layout chosen as the user's.
    /// </summary>
    public class PrintStatementContext : ContainerProcessContext<IPrintStatementContainer>, IPrintStatementContext
    {
        /// <summary>
        /// Taken from the last load's print filter; when it is null, printing uses Statement.
        /// </summary>
        private string _formTemplateName;

        public PrintStatementContext(IUIContext session) : base(session)
        {
            Container = NewContainer();
        }

        public IPrintStatementContainer GetPrintEmailStatement(IStatementSummaryFilter printFilter, IStatementSummaryFilter emailFilter)
        {
            // Each tab passes the other's filter as a fresh one of no type (None); the kind kept for
            // that tab, in the store the screens share, is left as it was.
            if (printFilter.StatementType > StatementTypeFilter.None)
            {
                SessionStore.SetInt(StoreKeys.PrintStatementsType, (int)printFilter.StatementType.Value);
            }
            // A null e-mail filter, or one with no type, compares false here and leaves the store
            // alone.
            if (emailFilter?.StatementType > StatementTypeFilter.None)
            {
                SessionStore.SetInt(StoreKeys.PrintEmailStatementsType, (int)emailFilter.StatementType.Value);
            }
            // Set even when null, so a later save falls back to Statement.
            _formTemplateName = printFilter.FormTemplateName;
            // The screens list the container answered; the one saved starts with nothing to print.
            Container = NewContainer();
            // The stored types, custom lists and properties are copied from the fresh Container,
            // so both containers report the same settings.
            return new PrintStatementContainer
            {
                CurrentPrintStatementType = Container.CurrentPrintStatementType,
                CurrentEmailStatementType = Container.CurrentEmailStatementType,
                CustomList = Container.CustomList,
                CurrentUserPropertyList = Container.CurrentUserPropertyList,
                PrintStatementList = printFilter.StatementType == null ? new List<IPrintStatementsSummary>() : Statements(printFilter).ToList(),
                EmailStatementList = emailFilter?.StatementType >= StatementTypeFilter.Customers ? EmailStatements(emailFilter).ToList() : new List<IPrintStatementsEmailSummary>()
            };
        }

        private PrintStatementContainer NewContainer()
        {
            return new PrintStatementContainer
            {
                CurrentPrintStatementType = SessionStore.GetInt(StoreKeys.PrintStatementsType, (int)StatementTypeFilter.Brief),
                CurrentEmailStatementType = SessionStore.GetInt(StoreKeys.PrintEmailStatementsType, (int)StatementTypeFilter.Customers),
                CustomList = Database.Table<CustomList>().Where(l => l.Type == CustomListType.Customer).ToList(),
                CurrentUserPropertyList = Database.Table<UserPropertyString>().ToList()
            };
        }

        /// <summary>The cards of that type owing or owed at the statement date: customers on their sales, suppliers on their bills.</summary>
        private IEnumerable<IPrintStatementsSummary> Statements(IStatementSummaryFilter filter, CardType type = CardType.Customer)
        {
            // Only the date part of ToDate counts; events dated later on that same day are still
            // included.
            var date = filter.ToDate.Date;
            // Bills and sales are read through IAgedTransactionItem so that one query serves both.
            // Only events dated on or before the statement date with a nonzero balance are loaded,
            // once.
            var events = (type == CardType.Supplier ? Database.Table<PurchaseEvent>().Cast<IAgedTransactionItem>() : Database.Table<SaleEvent>()).Where(e => e.Date.Date <= date && e.BalanceDue != 0).ToList();
            // A CardId in the filter narrows the list to that one card.
            foreach (var card in Database.Table<Card>().Where(c => c.Type == type && (filter.CardId == null || c.Id == filter.CardId)))
            {
                var owing = events.Where(e => e.CardId == card.Id).ToList();
                var summary = new PrintStatementsSummary
                {
                    Id = card.Id,
                    Payee = card.Name,
                    BalanceDue = owing.Sum(s => s.BalanceDue),
                    Overdue = owing.Where(s => s.DueDate.Date < date).Sum(s => s.BalanceDue)
                };
                // An overdue statement needs a nonzero Overdue, and any other type needs a nonzero
                // BalanceDue. With 0 overdue and 50 owing, the card appears only on a brief
                // statement.
                if (filter.StatementType == StatementTypeFilter.OverDue ? summary.Overdue != 0 : summary.BalanceDue != 0)
                {
                    yield return summary;
                }
            }
        }

        /// <summary>Customers owing (or suppliers owed) at the statement date, with their addresses and the text last e-mailed to them.</summary>
        private IEnumerable<IPrintStatementsEmailSummary> EmailStatements(IStatementSummaryFilter filter)
        {
            var texts = Database.Table<CardStatementEmail>();
            // Statements is reused with the brief rule, so every card with any balance is listed.
            // Suppliers switches it to supplier cards and their bills.
            foreach (var statement in Statements(new StatementSummaryFilter { StatementType = StatementTypeFilter.Brief, CardId = filter.CardId, ToDate = filter.ToDate }, filter.StatementType == StatementTypeFilter.Suppliers ? CardType.Supplier : CardType.Customer))
            {
                // A card missing from the table stops the enumeration with an exception.
                var card = Database.Table<Card>().First(c => c.Id == statement.Id);
                // This is the subject and body SaveContainer last stored for the card, if there is
                // one.
                var text = texts.FirstOrDefault(t => t.CardId == card.Id);
                // Addresses are keyed by location 1 to 5; a missing key or a null address gives no
                // e-mail.
                Func<int, string> email = location => card.Addresses.TryGetValue(location, out var address) ? address?.Email : null;
                yield return new PrintStatementsEmailSummary
                {
                    Id = card.Id,
                    Payee = card.Name,
                    BalanceDue = statement.BalanceDue,
                    EmailSubject = text?.Subject,
                    EmailBody = text?.Body,
                    EmailAddress1 = email(1),
                    EmailAddress2 = email(2),
                    EmailAddress3 = email(3),
                    EmailAddress4 = email(4),
                    EmailAddress5 = email(5)
                };
            }
        }

        /// <summary>
        /// Returns false for an unknown card or a number outside 1 to 5. Otherwise it writes the
        /// address at that location, creating it if it is absent, and saves at once.
        /// </summary>
        public bool UpdateEmailAddressOnCard(string emailAddress, int emailNumber, int cardId)
        {
            var card = Database.Table<Card>().FirstOrDefault(c => c.Id == cardId);
            if (card == null || emailNumber < 1 || emailNumber > 5)
            {
                return false;
            }
            if (!card.Addresses.TryGetValue(emailNumber, out var address) || address == null)
            {
                card.Addresses[emailNumber] = address = new Address();
            }
            address.Email = emailAddress;
            Database.Save();
            return true;
        }

        protected override object SaveContainer(IPrintStatementContainer container)
        {
            // The property is written whenever a name is given, even with a null value.
            if (container.CurrentUserPropertyName != null)
            {
                var properties = Database.Table<UserPropertyString>();
                var property = properties.FirstOrDefault(p => p.Name == container.CurrentUserPropertyName);
                if (property == null)
                {
                    // The new row takes the next free id, and UserId 0 when there is no current
                    // user.
                    property = new UserPropertyString { Id = Database.NextId<UserPropertyString>(), Name = container.CurrentUserPropertyName, UserId = CurrentUser?.Id ?? 0 };
                    properties.Add(property);
                }
                property.Value = container.CurrentUserPropertyValue;
                Database.Save();
            }
            var texts = Database.Table<CardStatementEmail>();
            // Each listed card's subject and body are kept, with a row created on first use, so
            // the next load shows them again.
            foreach (var sent in container.EmailStatementList)
            {
                var text = texts.FirstOrDefault(t => t.CardId == sent.Id);
                if (text == null)
                {
                    texts.Add(text = new CardStatementEmail { Id = Database.NextId<CardStatementEmail>(), CardId = sent.Id });
                }
                text.Subject = sent.EmailSubject;
                text.Body = sent.EmailBody;
            }
            // The list is emptied so that a repeat save writes nothing again.
            container.EmailStatementList.Clear();
            Database.Save();
            // Copied before the list is cleared, so the caller gets what was printed.
            var printed = container.PrintStatementList.ToList();
            if (printed.Any())
            {
                // The form falls back to Statement when the last load named none.
                var form = new FormTemplateDefinition { FormTemplateName = _formTemplateName ?? "Statement" };
                Printer.Print(Database.FilePath, form, printed.Select(s => new FormPrintingParams(s.Id)).ToList());
                // The print list is cleared only when something was printed.
                container.PrintStatementList.Clear();
            }
            return printed;
        }
    }
}
