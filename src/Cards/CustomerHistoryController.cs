/*
 * Binds the card service to the customer list and record facades through the base entity
 * controller and adds no behaviour of its own.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class CustomerHistoryController : BaseControllerEntity<ICardService, ICard, ICustomer, UICustomerList, UICustomer>
    {
    }
}
