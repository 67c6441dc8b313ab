/*
 * Mutable carrier for one online onboarding invitation: the person's name and contact details, the
 * planned employment basis and category, and flags for benefits and for sending the invitation.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Who is invited to onboard online and how they are to be employed.</summary>
    public class EmployeeSelfOnboardingDetails : IEmployeeSelfOnboardingDetails
    {
        /// <summary>
        /// Nullable; null means no employee id was given.
        /// </summary>
        public int? EmployeeId { get; set; }
        public string FirstName { get; set; }
        public string FamilyName { get; set; }
        public string EmailAddress { get; set; }
        public string MobilePhone { get; set; }
        public StpEmploymentBasis EmploymentBasis { get; set; }
        public EmploymentCategory EmploymentCategory { get; set; }
        public bool IsBenefitEnabled { get; set; }
        public bool InvitationEmployeeEnabled { get; set; }
        public bool ForceSendingInvitationEnabled { get; set; }
    }
}
