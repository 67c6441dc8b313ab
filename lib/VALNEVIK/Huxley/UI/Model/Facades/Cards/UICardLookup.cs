/*
 * Facade over a card lookup row that passes the row's values through to the entity. The card type
 * text is localised with the context's product profile. The display name joins Name and Name2 with
 * a comma for individuals and skips empty parts, so Smith and Jo give "Smith, Jo" while Smith
 * alone gives "Smith". A company shows CompanyName, or Name when CompanyName is null.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICardLookup : UIObject<ICardLookup>
    {
        public UICardLookup()
        {
        }

        public UICardLookup(ICardLookup lookup) : base(lookup)
        {
        }

        public int Id => BusinessObject.Id;

        public bool IsVisible => BusinessObject.IsVisible;

        /// <summary>
        /// Context may be null, in which case a null product profile is handed to GetLocalisedText.
        /// </summary>
        public string TypeText => BusinessObject.Type.GetLocalisedText(Context?.ProductProfile);

        public CardType Type => BusinessObject.Type;

        public string Name => BusinessObject.Name;

        public string Name2 => BusinessObject.Name2;

        public bool IsIndividual => BusinessObject.IsIndividual;

        public string CompanyName => BusinessObject.CompanyName;

        public string Abn => BusinessObject.Abn;

        public string TaxIdNumber => BusinessObject.TaxIdNumber;

        /// <summary>The whole card this row stands for, read from the file; null when it is gone.</summary>
        public IUIEntity GetUIEntityFromLookup()
        {
            ICard card;
            // Returns null when there is no context or the context cannot resolve the id.
            // Otherwise the fetched card is wrapped in a UICard.
            return Context != null && Context.TryGetReferenceObject(BusinessObject.Id, out card) ? BuildUIObject<ICard, UICard>(card) : null;
        }

        /// <summary>An individual as "Surname, First name"; a company by its name.</summary>
        public string CardName => IsIndividual ? string.Join(", ", new[] { Name, Name2 }.Where(n => !string.IsNullOrEmpty(n))) : BusinessObject.CompanyName ?? Name;
    }
}
