/*
 * Adds no members of its own; all employee payment detail behaviour comes from
 * BaseControllerEntity with the employee types.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using VALNEVIK.Huxley.API.Entities;
	using VALNEVIK.Huxley.API.Services.Entities;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Cards;

	public class CardPaymentDetailsEmployeeNZController : BaseControllerEntity<ICardService, ICard, IEmployee, UIEmployeeList, UIEmployee>
	{
	}
}
