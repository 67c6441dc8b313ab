/*
 * Holds one card record used as a customer, supplier, employee or personal contact, and exposes
 * the same stored fields through many interfaces. Explicit interface members compute the summary
 * view from the stored fields on each read, so the view follows any later change to them. Nested
 * addresses, payment, refund, selling and buying details start as fresh objects for each card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Card : ICard, ICardSummary, ICardLookup, ICustomer, ISupplier, IEmployee, IPersonal, VALNEVIK.Huxley.MsOffice.Integration.OutlookSync.IIntCard
    {
        public int Id { get; set; }
        /// <summary>
        /// A card counts as new only while Id is zero.
        /// </summary>
        public bool IsNew => Id == 0;
        public CardType Type { get; set; }
        public string CardID { get; set; }
        public string Name { get; set; }
        public string Name2 { get; set; }
        public string CompanyName { get; set; }
        public string Abn { get; set; }
        public string TaxIdNumber { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string SupplierAbn => Abn;
        [Newtonsoft.Json.JsonIgnore]
        public string SupplierTaxIdNumber => TaxIdNumber;
        public System.DateTime? DateOfBirth { get; set; }
        public bool IsIndividual { get; set; }
        /// <summary>
        /// Cards start visible. The summary's IsInactive is the inverse of this flag.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        /// <summary>
        /// Each character becomes one summary tag: "AB" gives "A" and "B", and null gives no tags.
        /// </summary>
        public string Identifiers { get; set; }
        public DateTime? LastContactedDate { get; set; }
        public DateTime? RecontactDate { get; set; }
        public int? CustomList1Id { get; set; }
        public int? CustomList2Id { get; set; }
        public int? CustomList3Id { get; set; }
        public int? ForeignCurrencyId { get; set; }
        /// <summary>
        /// This property is read-only; only the ICard view below can set the ID.
        /// </summary>
        public string Identifier => CardID;
        /// <summary>The card ID; the placeholder for no card ID leaves the card without one.</summary>
        string ICard.Identifier { get => CardID; set => CardID = value == VALNEVIK.Huxley.UI.Resources.Languages.DEFAULT_CARD_ID ? null : value; }
        public string Notes { get; set; }
        public IList<ICardCustomFieldValue> CustomFieldValues { get; set; } = new List<ICardCustomFieldValue>();
        public IDictionary<int, IAddress> Addresses { get; set; } = new Dictionary<int, IAddress>();
        public IPaymentDetails PaymentDetails { get; set; } = new CardPaymentDetails();
        public IPaymentDetails RefundDetails { get; set; } = new CardPaymentDetails();
        public ICustomerSellingDetails SellingDetails { get; set; } = new CustomerSellingDetails();
        public ISupplierBuyingDetails BuyingDetails { get; set; } = new SupplierBuyingDetails();
        public IDictionary<int, IEmployeePayAllocation> PayAllocations { get; set; } = new Dictionary<int, IEmployeePayAllocation>();
        public PayMethod PaymentMethod { get; set; }
        /// <summary>
        /// Each construction makes a fresh Guid, which is kept until the setter replaces it.
        /// </summary>
        public Guid Uid { get; set; } = Guid.NewGuid();
        public IList<int> Tags { get; set; } = new List<int>();
        /// <summary>An employee's payroll details: those stored for the employee when the card is loaded by the card screen, else new ones (kept apart from the card).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public VALNEVIK.Huxley.API.Entities.PayrollAU.IEmployeePayrollDetails PayrollDetails { get; set; } = new EmployeePayrollDetails();

        /// <summary>An individual as "Surname, First name"; a company by its name.</summary>
        string ICardSummary.CardName => IsIndividual ? string.Join(", ", new[] { Name, Name2 }.Where(n => !string.IsNullOrEmpty(n))) : string.IsNullOrEmpty(CompanyName) ? Name : CompanyName;
        /// <summary>
        /// The result is null when Addresses is null, lacks key 1, or holds null under key 1. A
        /// card with addresses only under key 2 has no summary postal code.
        /// </summary>
        string ICardSummary.PostalCode => Addresses != null && Addresses.ContainsKey(1) ? Addresses[1]?.PostalCode : null;
        DateTime? ICardSummary.NextContactDate => RecontactDate;
        /// <summary>
        /// ToList builds a new list on each read, so a result kept by a caller does not follow
        /// later changes to Identifiers.
        /// </summary>
        IEnumerable<string> ICardSummary.Tags => (Identifiers ?? string.Empty).Select(c => c.ToString()).ToList();
        int? ICardSummary.CustomList1 => CustomList1Id;
        int? ICardSummary.CustomList2 => CustomList2Id;
        int? ICardSummary.CustomList3 => CustomList3Id;
        bool ICardSummary.IsInactive => !IsVisible;
        /// <summary>
        /// Only customer cards can report a hold: a supplier with IsOnHold set reports false, and
        /// null selling details read as not on hold.
        /// </summary>
        bool ICardSummary.IsCreditOnHold => Type == CardType.Customer && SellingDetails != null && SellingDetails.IsOnHold;
    }
}
