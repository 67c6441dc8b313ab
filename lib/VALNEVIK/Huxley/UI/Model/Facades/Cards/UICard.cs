using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICard : UIEntity<ICard>
    {
        public UICard()
        {
        }

        public UICard(ICard card) : base(card)
        {
        }

        public CardType Type
        {
            get { return BusinessObject.Type; }
            set { BusinessObject.Type = value; OnPropertyChanged(nameof(Type)); }
        }

        public string CardID
        {
            get { return BusinessObject.CardID; }
            set { BusinessObject.CardID = value; OnPropertyChanged(nameof(CardID)); }
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public string Name2
        {
            get { return BusinessObject.Name2; }
            set { BusinessObject.Name2 = value; OnPropertyChanged(nameof(Name2)); }
        }

        public string CompanyName
        {
            get { return BusinessObject.CompanyName; }
            set { BusinessObject.CompanyName = value; OnPropertyChanged(nameof(CompanyName)); }
        }

        public bool IsIndividual
        {
            get { return BusinessObject.IsIndividual; }
            set { BusinessObject.IsIndividual = value; OnPropertyChanged(nameof(IsIndividual)); }
        }

        public bool IsVisible
        {
            get { return BusinessObject.IsVisible; }
            set { BusinessObject.IsVisible = value; OnPropertyChanged(nameof(IsVisible)); }
        }

        /// <summary>The card's address at the given place (1 to 5); null when it has none there.</summary>
        public IAddress GetCardAddressByIndex(int index)
        {
            IAddress address;
            return BusinessObject.Addresses != null && BusinessObject.Addresses.TryGetValue(index, out address) ? address : null;
        }

        public UICardAddress CardAddress => new UICardAddress(BusinessObject);

        /// <summary>The card's name as a payee (first name then surname for a person) and, on the next lines, its address of that index (1 for the first) when it has one.</summary>
        public string GetCardFullAddressByIndex(int addressIndex)
        {
            var name = IsIndividual ? (string.IsNullOrEmpty(Name2) ? Name : Name2 + " " + Name) : CompanyName;
            IAddress address = null;
            if (BusinessObject.Addresses == null || !BusinessObject.Addresses.TryGetValue(addressIndex, out address))
            {
                return name;
            }
            return name + System.Environment.NewLine + AddressFormatter.ConvertIAddressToString(address);
        }

        /// <summary>Gives the card a new address at the given place.</summary>
        public void InjectNewAddressBO(int index, IAddress address)
        {
            BusinessObject.Addresses[index] = address;
            OnPropertyChanged(nameof(BusinessObject.Addresses));
        }
    

        public bool IsNew => BusinessObject.IsNew;

        public Guid Uid => BusinessObject.Uid;

        /// <summary>The family name of a person's card.</summary>
        public string LastName
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(LastName)); }
        }

        /// <summary>A person as "Surname, First name"; an organisation by its name.</summary>
        public string CardName => BusinessObject.IsIndividual ? string.Join(", ", new[] { BusinessObject.Name, BusinessObject.Name2 }.Where(n => !string.IsNullOrEmpty(n))) : BusinessObject.CompanyName ?? BusinessObject.Name;

        /// <summary>The card's name as a bank prints it: a person's first name before the surname.</summary>
        public string DefaultNameOnBankCard => BusinessObject.IsIndividual ? string.Join(" ", new[] { BusinessObject.Name2, BusinessObject.Name }.Where(n => !string.IsNullOrEmpty(n))) : CardName;

        /// <summary>Whether the card is of a person; a card that is not is an organisation once named, or not told yet.</summary>
        public Designation DesignationType
        {
            get { return BusinessObject.IsIndividual ? Designation.Individual : string.IsNullOrEmpty(BusinessObject.CompanyName) ? Designation.None : Designation.Organisation; }
            set { BusinessObject.IsIndividual = value == Designation.Individual; OnPropertyChanged(nameof(DesignationType)); }
        }

        private int _addressIndex = 1;

        /// <summary>Which of the card's five addresses is shown.</summary>
        public int AddressIndex
        {
            get { return _addressIndex; }
            set { _addressIndex = value; OnPropertyChanged(nameof(AddressIndex), true); }
        }

        /// <summary>The address shown; a new one is given the card when it has none there.</summary>
        public IAddress Address
        {
            get
            {
                var address = GetCardAddressByIndex(AddressIndex);
                if (address == null)
                {
                    address = new Data.Address();
                    BusinessObject.Addresses[AddressIndex] = address;
                }
                return address;
            }
        }

        /// <summary>The ids of the card's identifier tags.</summary>
        public IList<int> Tags => BusinessObject.Tags;

        /// <summary>The card's identifiers, a letter each, as the card stores them from its tags.</summary>
        public string Identifiers => BusinessObject.Identifiers;

        /// <summary>The business number of a supplier; none for other cards.</summary>
        public string SupplierAbn => BusinessObject.Type == CardType.Supplier ? BusinessObject.Abn : null;

        /// <summary>What is still owed on the card's sales or purchases; none for a card not stored yet.</summary>
        public decimal? CurrentBalance => IsNew || Context == null ? (decimal?)null : Context.CreateService<IPresentationCardFileService>()?.GetCardBalance(Id);

        public IList<string> CustomFields { get; private set; } = new List<string>();

        public IList<UICustomList> CustomLists { get; private set; } = new List<UICustomList>();

        public IList<UICustomListValue> CustomListValues { get; private set; } = new List<UICustomListValue>();

        public ICardPaymentHistory PaymentHistory { get; private set; }

        /// <summary>The card's value of each of its three custom lists (CustomList1Id to 3); none when none is chosen.</summary>
        public UICustomListValue CustomListValue1
        {
            get { return ListValue(BusinessObject.CustomList1Id); }
            set { BusinessObject.CustomList1Id = value?.Id; OnPropertyChanged(nameof(CustomListValue1)); }
        }

        public UICustomListValue CustomListValue2
        {
            get { return ListValue(BusinessObject.CustomList2Id); }
            set { BusinessObject.CustomList2Id = value?.Id; OnPropertyChanged(nameof(CustomListValue2)); }
        }

        public UICustomListValue CustomListValue3
        {
            get { return ListValue(BusinessObject.CustomList3Id); }
            set { BusinessObject.CustomList3Id = value?.Id; OnPropertyChanged(nameof(CustomListValue3)); }
        }

        private UICustomListValue ListValue(int? id)
        {
            ICustomListValue value;
            return id != null && Context != null && Context.TryGetReferenceObject(id.Value, out value) ? BuildUIObject<ICustomListValue, UICustomListValue>(value) : null;
        }

        public void InjectCustomFields(IEnumerable<string> customFields)
        {
            CustomFields = customFields?.ToList() ?? new List<string>();
            OnPropertyChanged(nameof(CustomFields), true);
        }

        public void InjectCustomLists(IEnumerable<ICustomList> customLists)
        {
            CustomLists = (customLists ?? Enumerable.Empty<ICustomList>()).Select(l => BuildUIObject<ICustomList, UICustomList>(l)).ToList();
            OnPropertyChanged(nameof(CustomLists), true);
        }

        public void InjectCustomListValues(IEnumerable<ICustomListValue> customListValues)
        {
            CustomListValues = (customListValues ?? Enumerable.Empty<ICustomListValue>()).Select(v => BuildUIObject<ICustomListValue, UICustomListValue>(v)).ToList();
            OnPropertyChanged(nameof(CustomListValues), true);
        }

        public void InjectPaymentHistory(ICardPaymentHistory paymentHistory)
        {
            PaymentHistory = paymentHistory;
            OnPropertyChanged(nameof(PaymentHistory), true);
        }

        public UICardImage uiCardImage { get; private set; }

        /// <summary>Whether the picture was set or removed on the screen, so it is saved with the card.</summary>
        public bool HasLoadedImage { get; private set; }

        public void InjectCardImage(ICardImage image)
        {
            uiCardImage = BuildUIObject<ICardImage, UICardImage>(image);
            OnPropertyChanged(nameof(CardImage), true);
        }

        /// <summary>The card's picture; set to none, the stored picture is removed on save.</summary>
        public Image CardImage
        {
            get
            {
                var bytes = uiCardImage?.Image;
                if (bytes == null)
                {
                    return null;
                }
                using (var stream = new MemoryStream(bytes))
                {
                    return new Bitmap(Image.FromStream(stream));
                }
            }
            set
            {
                byte[] bytes = null;
                if (value != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        value.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        bytes = stream.ToArray();
                    }
                }
                uiCardImage = BuildUIObject<ICardImage, UICardImage>(new Data.StoredCardImage { CardId = Id, Image = bytes });
                HasLoadedImage = true;
                OnPropertyChanged(nameof(CardImage));
            }
        }
    }
}
