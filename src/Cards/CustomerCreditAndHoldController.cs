/*
 * Edits a customer's credit limit and on-hold flag. GetDataObject supplies the selling details of
 * a new customer from the card service. After the record loads, those values are overwritten from
 * the UICustomer passed as the first screen parameter, when there is one. GetCurrentlyPastDue asks
 * a lazily created presentation card file service for that customer's past-due amount.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	public class CustomerCreditAndHoldController : BaseControllerBusinessObject
		<ICardService, ICustomerSellingDetails, UICustomerSellingDetails>
	{
		#region Private Fields
		private UICustomer _customerParameter;
		private ICustomer _customer;
		private ICustomerSellingDetails _customerSellingDetails;
		private IPresentationCardFileService _presentationCardFileService;	
		#endregion
		
		#region Public Methods
		public void SetupCreditHold(UICustomerCreditHold creditHold)
		{
			this.SetupUIModel(creditHold);
		}
		#endregion

		#region Public Properties
		public UICustomer CustomerParameter
		{
			get
			{
				// The lookup repeats on each read until it yields a UICustomer; a first parameter
				// of another type leaves it null.
				if (_customerParameter == null)
				{
					if (this.EntInfo.Parameters.Count() > 0)
					{
						_customerParameter = this.EntInfo.Parameters[0] as UICustomer;
					}
				}

				return _customerParameter;
			}
		}
		#endregion

		protected override void OnAfterDataRecordLoaded(UICustomerSellingDetails dataRecord)
		{
			// CustomerParameter is read here, so the limit and hold values are copied whenever
			// a customer was passed as the first screen parameter.
			if (CustomerParameter != null)
			{
				dataRecord.CreditLimit = CustomerParameter.SellingDetails.CreditLimit;
				dataRecord.IsOnHold = CustomerParameter.SellingDetails.IsOnHold;
			}
		}

		#region BaseControllerBusinessObject Members
		public override ICustomerSellingDetails GetDataObject()
		{
			// The new customer is cached once created, so later calls reuse it instead of asking
			// the service again.
			if (_customerSellingDetails == null)
			{
				if (_customer == null)
				{
					_customer = this.ObjectService.GetNewCustomer();
				}

				if (_customer != null)
				{
					_customerSellingDetails = _customer.SellingDetails;
				}
			}

			return _customerSellingDetails;
		}
		#endregion

		public decimal GetCurrentlyPastDue()
		{
			if (_presentationCardFileService == null)
			{
				// Create an instance of IPresentationCardFileService class
				_presentationCardFileService = Context.CreateService<IPresentationCardFileService>(false);
			}

			if (_presentationCardFileService != null)
			{
				return _presentationCardFileService.GetCustomerCurrentlyPastDue(CustomerParameter.Id);
			}

			// Returned when no service could be created.
			return 0M;
		}
	}
}
