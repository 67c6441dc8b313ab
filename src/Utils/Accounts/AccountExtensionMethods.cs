/*
 * Extension methods that turn an account id into a UI wrapper for a controller. They look first
 * among objects already held by the controller's context and otherwise ask a service created
 * through that context. Null and zero ids give null without any lookup. A found object is wrapped
 * and bound to the context, and full accounts also get the account service as their validator.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.Accounts
{
	public static class AccountExtensionMethods
	{
		public static UIAccount GetAccountByID(this BaseController controller, int? id)
		{
			if (id == null)
				return null;

			if (id == 0)
				return null;

			IAccount account;
			// The service is created before the context lookup because the validator needs it even
			// when the account comes from the context.
			var service = ((IServiceCreator)controller.Context).CreateService<IAccountService>(false);
			// On a context hit the service query is skipped; on a miss account stays null and
			// falls through to GetItemById.
			controller.Context.TryGetReferenceObject(id.Value, out account);
			if (account == null)
			{
				account = service.GetItemById(id.Value);
			}
			if (account != null)
			{
				var uiAccount = new UIAccount(account);
				uiAccount.SetContext(controller.Context);
				uiAccount.SetValidator(service);
				return uiAccount;
			}
			return null;
		}


        public static UIAccountLookup GetAccountLookupByID(this BaseController controller, int? id)
        {
            if (id == null)
                return null;

            if (id == 0)
                return null;

            IAccountLookup accountLookup;
            // Same cache-then-service order as GetAccountByID, but lookups get no validator, so no
            // service is made unless the context misses.
            controller.Context.TryGetLookupObject(id.Value, out accountLookup);
            if (accountLookup == null)
            {
                accountLookup = ((IServiceCreator)controller.Context).CreateService<IPresentationLookupService>(false).GetAccountLookupById(id.Value);
            }
            if (accountLookup != null)
            {
                var uiAccount = new UIAccountLookup(accountLookup);
                uiAccount.SetContext(controller.Context);
                return uiAccount;
            }
            return null;
        }
    }
}
