using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>What a new card is set up with: whether the file reports single touch payroll phase 2.</summary>
    public class CardContainerService : ICardContainerService
    {
        private readonly CompanyFileDatabase _database;

        public CardContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public CardCompositeObject GetCompositeObject()
        {
            return new CardCompositeObject(new CardContainer { IsStpPhase2 = new UI.Model.Facades.Common.UIContext(_database, null).IsStpPhase2 });
        }
    }
}
