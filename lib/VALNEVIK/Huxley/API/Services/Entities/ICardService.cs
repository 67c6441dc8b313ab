using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface ICardService : IBusinessObjectService<ICard>, IValidator
    {
        IEnumerable<ICard> GetAllEmployees();
        IEnumerable<ICard> GetCardByAdvancedSearch(CardType cardType, DateTime? lastContactBefore, DateTime? recontactOnOrBefore,
            string identifiers, string postcodeFrom, string postcodeTo, int? customListValue1Id, int? customListValue2Id, int? customListValue3Id);
        bool ItemExists(int id);
        IAddress GetNewAddress();
        ICustomer GetNewCustomer();
        ISupplier GetNewSupplier();
    }
}
