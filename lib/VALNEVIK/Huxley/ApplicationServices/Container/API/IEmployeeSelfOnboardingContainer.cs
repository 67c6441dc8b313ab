/*
 * Holds the sender's token, id and email, the invitee's contact and employment details, a benefits
 * flag and the journey type and category enums.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An invitation for an employee to onboard online, sent as the signed-in user.</summary>
    public interface IEmployeeSelfOnboardingContainer
    {
        /// <summary>
        /// The first three members describe the user who sends; the ones from EmailAddress on
        /// describe the employee invited.
        /// </summary>
        string UserToken { get; set; }
        string UserId { get; set; }
        string UserEmail { get; set; }
        string EmailAddress { get; set; }
        string FirstName { get; set; }
        string FamilyName { get; set; }
        string MobilePhone { get; set; }
        string EmploymentBasis { get; set; }
        EmploymentCategory EmploymentCategory { get; set; }
        bool IsBenefitEnabled { get; set; }
        FlareOnboardingJourneyType Type { get; set; }
        FlareOnboardingJourneyCategory Category { get; set; }
    }
}
