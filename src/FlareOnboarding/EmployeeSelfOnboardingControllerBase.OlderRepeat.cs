/*
 * Declares an abstract onboarding controller base on EntController that fills the acquiring-card
 * section of an onboarding container from an employee card, and checks whether invitations already
 * exist. The employee and payroll details come from entity parameters 0 and 1, and card address
 * index 1 supplies email and phone, each taken as the first non-blank candidate. HasInvitations
 * wraps its four arguments in an identity container and returns the Data flag of the helper's
 * result.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Common.Filters;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.FlareOnboarding
{
    /// <summary>
    /// Base class for most employee flare onboarding controllers.
    /// </summary>
    public abstract class EmployeeSelfOnboardingControllerBase : EntController, IOnboardingController
    {
        public EmployeeSelfOnboardingControllerBase() : base(new MessageBoxAlert())
        {
        }

        public EmployeeSelfOnboardingControllerBase(IMessageBoxAlert messageBoxAlert) : base(messageBoxAlert)
        {
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
        }

        /// <inheritdoc cref="IOnboardingController.BuildOnboardingContainer{T}(T)"/>
        public virtual void BuildOnboardingContainer<T>(T container) where T : IEmployeeFlareOnboardingContainer
        {
            var employee = EntInfo.GetParameter<UIEmployee>(0);
            var employeePayDetail = EntInfo.GetParameter<IEmployeePayrollDetails>(1);
            var address = employee.GetCardAddressByIndex(1);
            // The address email wins over the payslip email when both are set; when both are blank
            // the container gets an empty string.
            var email = new[] { address.Email, employeePayDetail.PaySlipEmail }.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a));
            var phone = new[] { address.Phone01, address.Phone02, address.Phone03 }.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a));

            // Name and surname are copied as they are and can be null, unlike email and phone,
            // which fall back to empty strings.
            container.AcquiringCardInformation.EmployeeName = employee.Name2;
            container.AcquiringCardInformation.EmployeeSurname = employee.LastName;
            container.AcquiringCardInformation.EmployeeEmail = email ?? string.Empty;
            container.AcquiringCardInformation.EmployeeMobilePhone = phone ?? string.Empty;
        }

        /// <summary>
        /// Check whether give card id has invitation
        /// </summary>
        /// <param name="employeeCardId">Employee card id</param>
        /// <param name="companyCode">Company code</param>
        /// <param name="bsb">Bsb</param>
        /// <param name="accountNumber">Account number</param>
        /// <returns>Return true if at least an invitation</returns>
        protected bool HasInvitations(int employeeCardId, string companyCode, string bsb, string accountNumber)
        {
            var identity = new OnboardingInvitationIdentityObjectContainer();
            identity.CompanyCode = companyCode;
            identity.EmployeeCardId = employeeCardId;
            identity.Bsb = bsb;
            identity.AccountNumber = accountNumber;

            // The answer is just the helper's Data flag for the identity made of company code,
            // card id, BSB and account number.
            return FlareHelper.HasInvitations(identity).Data;
        }
    }
}
