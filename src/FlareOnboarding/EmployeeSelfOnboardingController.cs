/*
 * Provides the concrete self-onboarding controller, which takes all its form, validation and
 * invitation behaviour from EmployeeSelfOnboardingControllerBase; the parameterless constructor
 * passes a new MessageBoxAlert to the base, and the other constructor passes the supplied alert.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Common.Filters;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Entities;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Core.Utilities.ModelBusy;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.FlareOnboarding
{
    public partial class EmployeeSelfOnboardingController : EmployeeSelfOnboardingControllerBase
    {
        public EmployeeSelfOnboardingController() : base(new MessageBoxAlert())
        {
        }

        public EmployeeSelfOnboardingController(IMessageBoxAlert messageBoxAlert, IIdamAuthenticator idamAuthenticator) : base(messageBoxAlert)
        {
        }
    }
}
