using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddCardService : IEasyAddCardService
    {
        private readonly CardService _service;

        public EasyAddCardService(CompanyFileDatabase database)
        {
            _service = new CardService(database);
        }

        /// <summary>A company card named by the text, or by the default name when the text is blank.</summary>
        public ICard GetNewItem(string name, string defaultName)
        {
            return NewCard(string.IsNullOrWhiteSpace(name) ? defaultName : name, CardType.Customer, false);
        }

        public ICard GetNewCustomer(string name, bool isIndividual) => NewCard(name, CardType.Customer, isIndividual);

        public ICard GetNewSupplier(string name, bool isIndividual) => NewCard(name, CardType.Supplier, isIndividual);

        public ICard GetNewEmployee(string name, bool isIndividual) => NewCard(name, CardType.Employee, isIndividual);

        public ICard GetNewPersonal(string name, bool isIndividual) => NewCard(name, CardType.Personal, isIndividual);

        public ICard Insert(ICard card)
        {
            return _service.InsertItem(card);
        }

        /// <summary>
        /// An individual's text is split at its last space into first name (Name2) and last name (Name);
        /// a company's text is its company name.
        /// </summary>
        private ICard NewCard(string name, CardType type, bool isIndividual)
        {
            var card = _service.GetNewItem();
            card.Type = type;
            card.IsIndividual = isIndividual;
            if (!isIndividual)
            {
                card.CompanyName = name;
                card.Name = name;
                return card;
            }
            var split = name.LastIndexOf(' ');
            card.Name = split < 0 ? name : name.Substring(split + 1);
            card.Name2 = split < 0 ? null : name.Substring(0, split);
            return card;
        }
    }
}
