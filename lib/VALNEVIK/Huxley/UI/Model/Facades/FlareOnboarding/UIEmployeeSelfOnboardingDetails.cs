/*
 * Lets the user fill in an invitation for an employee to onboard online. Each property reads and
 * writes the wrapped EmployeeSelfOnboardingDetails and raises a property change under its own
 * name, so a bound view and the details stay in step. ValidationResultsLocal reports which of the
 * name and e-mail fields fall short.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Model.Facades.FlareOnboarding
{
    /// <summary>An invitation for an employee to onboard online, as the user fills it in.</summary>
    public class UIEmployeeSelfOnboardingDetails : UIObject<EmployeeSelfOnboardingDetails>
    {
        public UIEmployeeSelfOnboardingDetails()
        {
        }

        public UIEmployeeSelfOnboardingDetails(EmployeeSelfOnboardingDetails details) : base(details)
        {
        }

        /// <summary>
        /// May be left null; nothing here requires it.
        /// </summary>
        public int? EmployeeId
        {
            get { return BusinessObject.EmployeeId; }
            set { BusinessObject.EmployeeId = value; OnPropertyChanged(nameof(EmployeeId)); }
        }

        public string FirstName
        {
            get { return BusinessObject.FirstName; }
            set { BusinessObject.FirstName = value; OnPropertyChanged(nameof(FirstName)); }
        }

        public string FamilyName
        {
            get { return BusinessObject.FamilyName; }
            set { BusinessObject.FamilyName = value; OnPropertyChanged(nameof(FamilyName)); }
        }

        public string EmailAddress
        {
            get { return BusinessObject.EmailAddress; }
            set { BusinessObject.EmailAddress = value; OnPropertyChanged(nameof(EmailAddress)); }
        }

        public string MobilePhone
        {
            get { return BusinessObject.MobilePhone; }
            set { BusinessObject.MobilePhone = value; OnPropertyChanged(nameof(MobilePhone)); }
        }

        /// <summary>
        /// Taken as given; no check here ties a basis to a particular category.
        /// </summary>
        public StpEmploymentBasis EmploymentBasis
        {
            get { return BusinessObject.EmploymentBasis; }
            set { BusinessObject.EmploymentBasis = value; OnPropertyChanged(nameof(EmploymentBasis)); }
        }

        public EmploymentCategory EmploymentCategory
        {
            get { return BusinessObject.EmploymentCategory; }
            set { BusinessObject.EmploymentCategory = value; OnPropertyChanged(nameof(EmploymentCategory)); }
        }

        public bool IsBenefitEnabled
        {
            get { return BusinessObject.IsBenefitEnabled; }
            set { BusinessObject.IsBenefitEnabled = value; OnPropertyChanged(nameof(IsBenefitEnabled)); }
        }

        public bool InvitationEmployeeEnabled
        {
            get { return BusinessObject.InvitationEmployeeEnabled; }
            set { BusinessObject.InvitationEmployeeEnabled = value; OnPropertyChanged(nameof(InvitationEmployeeEnabled)); }
        }

        public bool ForceSendingInvitationEnabled
        {
            get { return BusinessObject.ForceSendingInvitationEnabled; }
            set { BusinessObject.ForceSendingInvitationEnabled = value; OnPropertyChanged(nameof(ForceSendingInvitationEnabled)); }
        }

        /// <summary>The employee is invited by name at an e-mail address.</summary>
        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // Null, empty and whitespace-only names all fail, for example a name of three spaces.
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                yield return new UIValidationResult(this, nameof(FirstName), Severity.Error, Languages.Employee_Self_onboarding_FirstNameRequired);
            }
            if (string.IsNullOrWhiteSpace(FamilyName))
            {
                yield return new UIValidationResult(this, nameof(FamilyName), Severity.Error, Languages.Employee_Self_onboarding_FamilyNameRequired);
            }
            // The e-mail check only asks for a non-blank value containing "@": "a@" passes, while
            // "name.example" fails.
            if (string.IsNullOrWhiteSpace(EmailAddress) || !EmailAddress.Contains("@"))
            {
                yield return new UIValidationResult(this, nameof(EmailAddress), Severity.Error, Languages.Employee_Self_onboarding_EmailAddressRequired);
            }
        }
    }
}
