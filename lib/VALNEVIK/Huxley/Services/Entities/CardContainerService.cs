using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>What a new card is set up with (whether the file reports single touch payroll phase 2), and a stored card read and saved with its payroll details.</summary>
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

        /// <summary>The stored card of that id with what is saved along with it; a container without a card when none is stored.</summary>
        public ICardContainer GetContainerObjectById(int cardId)
        {
            var context = new CardDetailContext(_database, null);
            var card = context.CreateService<ICardService>().GetItemById(cardId);
            return context.GetContainerObjectByType(card?.Type ?? CardType.Customer, cardId);
        }

        /// <summary>Saves the container's card and, for an employee, its payroll details.</summary>
        public void ProcessContainer(ICardContainer container)
        {
            var context = new CardDetailContext(_database, null);
            if (container.EmployeePayrollDetails != null && !container.EmployeePayrollDetails.IsNew)
            {
                context.CreateService<IIntEmployeePayrollDetailsService>(false).UpdateItem(container.EmployeePayrollDetails);
            }
            context.SaveContainerObject(container);
        }
    }
}
