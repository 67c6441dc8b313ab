/*
 * Works with online onboarding invites: status, retrieval, cancelling, sending, benefit status,
 * the information statement setting, a partner check, PDFs and whether onboarding is done. Most
 * methods take a concrete container class; SendInvitationV2 alone takes an interface.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The online employee onboarding service.</summary>
    public interface IEmployeeSelfOnboardingContainerService : IServiceBase
    {
        IOnboardingInviteStatusContainerResult RetrieveOnboardingInviteStatus(EmployeeSelfOnboardedContainer container);
        IOnboardingEmployeeInviteContainerResult RetrieveOnboardingInvite(EmployeeSelfOnboardedContainer container);
        IOnboardingCancelInviteContainerResult CancelInvite(EmployeeSelfOnboardedInviteContainer container);
        IEmployeeFlareOnboardingContainerResult SendInvitationV2(IEmployeeSelfOnboardingContainer container);
        /// <summary>
        /// This and the V2 method below take the same argument and return the same result type, so
        /// the caller picks one.
        /// </summary>
        IEmployeeFlareOnboardingContainerResult ReviewAndSendInvitation(IEmployeeDetailReviewAndSendInvitationContainer container);
        IEmployeeFlareOnboardingContainerResult ReviewAndSendInvitationV2(IEmployeeDetailReviewAndSendInvitationContainer container);
        IOnboardingBenefitsStatusResult RetrieveBenefitsSignedUpStatus(EmployeeBenefitContainer container);
        IFairWorkInformationStatementSettingResult RetrieveFairWorkInformationStatementSetting(FairWorkInfoStatementSettingContainer container);
        /// <summary>
        /// Takes the same container as the statement-setting methods.
        /// </summary>
        IOnboardingPartnerResult CheckPartner(FairWorkInfoStatementSettingContainer container);
        /// <summary>
        /// Returns void, so a failure can surface only as an exception.
        /// </summary>
        void SaveFairWorkInformationStatementSetting(FairWorkInfoStatementSettingContainer container);
        IEmployeeSelfOnboardingSuperFormPdfContainerResult RetrieveEmployeeSuperFormPdf(EmployeeSelfOnboardedContainer container);
        IEmployeeSelfOnboardingSnapshotPdfContainerResult RetrieveEmployeeSnapshotPdf(EmployeeSelfOnboardedContainer container);
        IEmployeeSelfOnboardingCheckOnboardedContainerResult CheckOnboarded(EmployeeSelfOnboardedContainer container);
    }
}
