// Stand-in for the online employee onboarding service (invitations, onboarding status, benefits,
// Fair Work statement settings and the company's payroll settings it is told of). It cannot be
// reached here, so every request fails as an unreachable online service does.
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Onboarding
{
    public class EmployeeSelfOnboardingContainerService : IEmployeeSelfOnboardingContainerService, IPayrollSettingsContainerService
    {
        public EmployeeSelfOnboardingContainerService(CompanyFileDatabase database)
        {
        }

        public IOnboardingInviteStatusContainerResult RetrieveOnboardingInviteStatus(EmployeeSelfOnboardedContainer container) => throw Unreachable();
        public IOnboardingEmployeeInviteContainerResult RetrieveOnboardingInvite(EmployeeSelfOnboardedContainer container) => throw Unreachable();
        public IOnboardingCancelInviteContainerResult CancelInvite(EmployeeSelfOnboardedInviteContainer container) => throw Unreachable();
        public IEmployeeFlareOnboardingContainerResult SendInvitationV2(IEmployeeSelfOnboardingContainer container) => throw Unreachable();
        public IEmployeeFlareOnboardingContainerResult ReviewAndSendInvitation(IEmployeeDetailReviewAndSendInvitationContainer container) => throw Unreachable();
        public IEmployeeFlareOnboardingContainerResult ReviewAndSendInvitationV2(IEmployeeDetailReviewAndSendInvitationContainer container) => throw Unreachable();
        public IOnboardingBenefitsStatusResult RetrieveBenefitsSignedUpStatus(EmployeeBenefitContainer container) => throw Unreachable();
        public IFairWorkInformationStatementSettingResult RetrieveFairWorkInformationStatementSetting(FairWorkInfoStatementSettingContainer container) => throw Unreachable();
        public IOnboardingPartnerResult CheckPartner(FairWorkInfoStatementSettingContainer container) => throw Unreachable();
        public void SaveFairWorkInformationStatementSetting(FairWorkInfoStatementSettingContainer container) => throw Unreachable();
        public IEmployeeSelfOnboardingSuperFormPdfContainerResult RetrieveEmployeeSuperFormPdf(EmployeeSelfOnboardedContainer container) => throw Unreachable();
        public IEmployeeSelfOnboardingSnapshotPdfContainerResult RetrieveEmployeeSnapshotPdf(EmployeeSelfOnboardedContainer container) => throw Unreachable();
        public IEmployeeSelfOnboardingCheckOnboardedContainerResult CheckOnboarded(EmployeeSelfOnboardedContainer container) => throw Unreachable();
        public void NotifySuperFundUpdate(PayrollSettingsContainer container) => throw Unreachable();

        private static HuxleyLiveServicesException Unreachable() => new HuxleyLiveServicesException(ExceptionCodes.OnboardingServiceUnavailable);
    }
}
