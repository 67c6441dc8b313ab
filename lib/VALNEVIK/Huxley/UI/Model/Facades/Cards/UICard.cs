using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.API.Entities;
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

        /// <summary>Gives the card a new address at the given place.</summary>
        public void InjectNewAddressBO(int index, IAddress address)
        {
            BusinessObject.Addresses[index] = address;
            OnPropertyChanged(nameof(BusinessObject.Addresses));
        }
    }
}
