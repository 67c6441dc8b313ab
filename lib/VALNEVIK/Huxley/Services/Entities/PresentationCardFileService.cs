using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.Reporting.Reports.Cards;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Reads the light rows of the card file screens.</summary>
    public class PresentationCardFileService : IPresentationCardFileService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationCardFileService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IContactLogSummary> GetContactLogSummaryByCard(int cardId)
        {
            return _database.Table<ContactLog>().Where(l => l.CardId == cardId).Select(l => (IContactLogSummary)_database.Copy(l)).ToList();
        }

        /// <summary>The cards of a type as report rows.</summary>
        public IList<IRptCardSummary> GetCardSummaries(CardType cardType)
        {
            return _database.Table<Card>().Where(c => c.Type == cardType)
                .Select(c => (IRptCardSummary)new RptCardSummary { Id = c.Id, CardName = c.Name, Identifier = c.Identifier })
                .ToList();
        }

        public bool IsCardExistByType(short cardType)
        {
            return _database.Table<Card>().Any(c => (short)c.Type == cardType);
        }

        /// <summary>Whether an employee card is of an individual (labour hire is not recorded apart from it).</summary>
        public bool IsEmployeeTypeIndividualLabourHireExist()
        {
            return _database.Table<Card>().Any(c => c.Type == CardType.Employee && c.IsIndividual);
        }

        public decimal GetCustomerCurrentlyPastDue(int cardId)
        {
            return PastDue(cardId);
        }

        public decimal GetSupplierCurrentlyPastDue(int cardId)
        {
            return PastDue(cardId);
        }

        /// <summary>What is still owed on the card's sales or purchases whose due date has passed.</summary>
        private decimal PastDue(int cardId)
        {
            return _database.FindAll<IAgedTransactionItem>().Where(t => t.CardId == cardId && t.DueDate.Date < DateTime.Today).Sum(t => t.BalanceDue);
        }
    }
}
