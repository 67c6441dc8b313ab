using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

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

        /// <summary>An individual as "Surname, First name"; a company by its name.</summary>
        public string CardName => IsIndividual ? string.Join(", ", new[] { Name, Name2 }.Where(n => !string.IsNullOrEmpty(n))) : CompanyName ?? Name;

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
    }
}
