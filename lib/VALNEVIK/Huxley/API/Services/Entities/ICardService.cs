using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface ICardService : IBusinessObjectService<ICard>, IValidator, IDeletingService
    {
        IEnumerable<ICard> GetAllEmployees();
        IEnumerable<ICard> GetCardByAdvancedSearch(CardType cardType, DateTime? lastContactBefore, DateTime? recontactOnOrBefore,
            string identifiers, string postcodeFrom, string postcodeTo, int? customListValue1Id, int? customListValue2Id, int? customListValue3Id);
        bool ItemExists(int id);
        IAddress GetNewAddress();
        ICustomer GetNewCustomer();
        ISupplier GetNewSupplier();
        IEmployee GetNewEmployee();
        IPersonal GetNewPersonal();
        /// <summary>The card of that card ID; null when there is none.</summary>
        ICard GetCardByIdentifier(string identifier);
        /// <summary>The card made a customer: the same card, of the other kind, ready to save.</summary>
        ICustomer CopyToCustomer(ICard card);
        ISupplier CopyToSupplier(ICard card);
        IEmployee CopyToEmployee(ICard card);
        IPersonal CopyToPersonal(ICard card);
    }
}
