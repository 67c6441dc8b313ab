using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A contact card: a customer, supplier, employee or personal contact.</summary>
    public interface ICard : IAggregateRoot
    {
        CardType Type { get; set; }
        string CardID { get; set; }
        string Name { get; set; }
        string Name2 { get; set; }
        string CompanyName { get; set; }
        bool IsIndividual { get; set; }
        bool IsVisible { get; set; }
        string Identifiers { get; set; }
        /// <summary>The card ID; null when the card has none.</summary>
        string Identifier { get; set; }
        string Notes { get; set; }
        DateTime? LastContactedDate { get; set; }
        DateTime? RecontactDate { get; set; }
        int? CustomList1Id { get; set; }
        int? CustomList2Id { get; set; }
        int? CustomList3Id { get; set; }
        IDictionary<int, IAddress> Addresses { get; set; }
        Guid Uid { get; }
        /// <summary>The business number of a supplier.</summary>
        string Abn { get; set; }
        /// <summary>The business number the card's supplier quotes on their bills.</summary>
        string SupplierAbn { get; }
        string SupplierTaxIdNumber { get; }
        /// <summary>The ids of the identifier tags the card has.</summary>
        IList<int> Tags { get; }
    }
}
