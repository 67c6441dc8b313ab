using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Combine;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the combine cards screen: a new pair of cards, combined on save.</summary>
    public class CombinedCardsContext : ContainerProcessContext<ICombinedCardsContainer>
    {
        public CombinedCardsContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public CombinedCardsContext(IUIContext session) : base(session)
        {
        }

        public ICombinedCardsContainer GetNewContainerObject()
        {
            Container = new CombinedCardsContainer { CardPair = CreateService<ICombineCardsService>().GetNewCardPair() };
            return Container;
        }

        /// <summary>The loaded pair, or an empty container the screen fills when none is loaded.</summary>
        protected override ICombinedCardsContainer ContainerToProcess()
        {
            return Container ?? new CombinedCardsContainer();
        }

        /// <summary>Combines the pair and clears the cached cards so no screen keeps the removed one.</summary>
        protected override object SaveContainer(ICombinedCardsContainer container)
        {
            var combined = CreateService<ICombineCardsService>().CombineCards(container.CardPair);
            Container = null;
            ClearCache(SetType.Card, SetType.EmployeeCards, SetType.EmployeeCardsEmployment);
            return combined;
        }
    }
}
