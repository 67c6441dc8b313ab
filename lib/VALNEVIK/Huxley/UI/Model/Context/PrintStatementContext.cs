using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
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
    /// invoices past due); saving prints the ticked customers' statements on the chosen form and
    /// keeps the statement layout chosen as the user's.
    /// </summary>
    public class PrintStatementContext : ContainerProcessContext<IPrintStatementContainer>, IPrintStatementContext
    {
        private string _formTemplateName;

        public PrintStatementContext(IUIContext session) : base(session)
        {
            Container = NewContainer();
        }

        public IPrintStatementContainer GetPrintEmailStatement(IStatementSummaryFilter printFilter, IStatementSummaryFilter emailFilter)
        {
            if (printFilter.StatementType != null)
            {
                SessionStore.SetInt(StoreKeys.PrintStatementsType, (int)printFilter.StatementType.Value);
            }
            _formTemplateName = printFilter.FormTemplateName;
            // The screens list the container answered; the one saved starts with nothing to print.
            Container = NewContainer();
            return new PrintStatementContainer
            {
                CurrentPrintStatementType = Container.CurrentPrintStatementType,
                CustomList = Container.CustomList,
                CurrentUserPropertyList = Container.CurrentUserPropertyList,
                PrintStatementList = printFilter.StatementType == null ? new List<IPrintStatementsSummary>() : Statements(printFilter).ToList()
            };
        }

        private PrintStatementContainer NewContainer()
        {
            return new PrintStatementContainer
            {
                CurrentPrintStatementType = SessionStore.GetInt(StoreKeys.PrintStatementsType, (int)StatementTypeFilter.Brief),
                CustomList = Database.Table<CustomList>().Where(l => l.Type == CustomListType.Customer).ToList(),
                CurrentUserPropertyList = Database.Table<UserPropertyString>().ToList()
            };
        }

        private IEnumerable<IPrintStatementsSummary> Statements(IStatementSummaryFilter filter)
        {
            var date = filter.ToDate.Date;
            var sales = Database.Table<SaleEvent>().Where(s => s.CardId != null && s.DateOccurred.Date <= date && s.BalanceDue != 0).ToList();
            foreach (var card in Database.Table<Card>().Where(c => c.Type == CardType.Customer && (filter.CardId == null || c.Id == filter.CardId)))
            {
                var owing = sales.Where(s => s.CardId == card.Id).ToList();
                var summary = new PrintStatementsSummary
                {
                    Id = card.Id,
                    Payee = card.Name,
                    BalanceDue = owing.Sum(s => s.BalanceDue),
                    Overdue = owing.Where(s => s.DueDate.Date < date).Sum(s => s.BalanceDue)
                };
                if (filter.StatementType == StatementTypeFilter.OverDue ? summary.Overdue != 0 : summary.BalanceDue != 0)
                {
                    yield return summary;
                }
            }
        }

        protected override object SaveContainer(IPrintStatementContainer container)
        {
            if (container.CurrentUserPropertyName != null)
            {
                var properties = Database.Table<UserPropertyString>();
                var property = properties.FirstOrDefault(p => p.Name == container.CurrentUserPropertyName);
                if (property == null)
                {
                    property = new UserPropertyString { Id = Database.NextId<UserPropertyString>(), Name = container.CurrentUserPropertyName, UserId = CurrentUser?.Id ?? 0 };
                    properties.Add(property);
                }
                property.Value = container.CurrentUserPropertyValue;
                Database.Save();
            }
            var printed = container.PrintStatementList.ToList();
            if (printed.Any())
            {
                var form = new FormTemplateDefinition { FormTemplateName = _formTemplateName ?? "Statement" };
                Printer.Print(Database.FilePath, form, printed.Select(s => new FormPrintingParams(s.Id)).ToList());
                container.PrintStatementList.Clear();
            }
            return printed;
        }
    }
}
