// Working replacement of the online employee onboarding service, which can't be had here: it keeps
// the invitations sent to employees and the company's onboarding settings in its folder of this
// machine (OnlineServerFolder.For("Onboarding"), invitations.json and settings.json) and answers
// an employee's invitation and its status from them. It takes only tokens the sign-in stand-in
// issued. Employees complete their onboarding on the service's web pages, which can't be had, so
// no invitation is ever taken up (no onboarded details, forms or snapshots); employee benefits come
// from the benefits provider, which stays a plain stand-in, so no one has signed up to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Services.Onboarding
{
    public class EmployeeSelfOnboardingContainerService : IEmployeeSelfOnboardingContainerService, IPayrollSettingsContainerService
    {
        private readonly CompanyFileDatabase _database;

        public EmployeeSelfOnboardingContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>An invitation as the service keeps it.</summary>
        public class Invitation : IOnboardingEmployeeInviteContainerResult, IOnboardingCancelInviteContainerResult
        {
            public Guid DataFileId { get; set; }
            public int InstanceId { get; set; }
            public string ProfileId { get; set; }
            public int EmployeeId { get; set; }
            public string EmailAddress { get; set; }
            public string FirstName { get; set; }
            public string FamilyName { get; set; }
            public string MobilePhone { get; set; }
            public string EmploymentBasis { get; set; }
            public bool IsBenefitEnabled { get; set; }
            public string InvitedBy { get; set; }
            public DateTime Sent { get; set; }
            public bool Cancelled { get; set; }
            public bool Success => true;
        }

        /// <summary>The company's onboarding settings as the service keeps them.</summary>
        public class Settings
        {
            public Guid DataFileId { get; set; }
            public bool IsFwisOptedIn { get; set; }
            public bool IsInviteOnlyOnboardingEnabled { get; set; }
            public int? SuperFund { get; set; }
        }

        /// <summary>Keeps an invitation to the employee of the card with the invitation's names, made for it when there is none.</summary>
        public IEmployeeFlareOnboardingContainerResult SendInvitationV2(IEmployeeSelfOnboardingContainer container)
        {
            var user = SignedIn(container.UserToken);
            var card = _database.Table<Card>().FirstOrDefault(c => c.Type == CardType.Employee && c.Name == container.FamilyName && (c.Name2 ?? "") == (container.FirstName ?? ""));
            if (card == null)
            {
                card = new Card { Id = _database.NextId<Card>(), Type = CardType.Employee, Name = container.FamilyName, Name2 = container.FirstName };
                _database.Table<Card>().Add(card);
                _database.Save();
            }
            var invitations = Read<Invitation>("invitations.json");
            invitations.Add(new Invitation
            {
                DataFileId = _database.Id, InstanceId = invitations.Count + 1, ProfileId = Guid.NewGuid().ToString("N"), EmployeeId = card.Id, EmailAddress = container.EmailAddress, FirstName = container.FirstName,
                FamilyName = container.FamilyName, MobilePhone = container.MobilePhone, EmploymentBasis = container.EmploymentBasis, IsBenefitEnabled = container.IsBenefitEnabled, InvitedBy = user, Sent = DateTime.Now,
            });
            Write("invitations.json", invitations);
            return new SendResult { Success = true, EmployeeId = card.Id };
        }

        public IEmployeeFlareOnboardingContainerResult ReviewAndSendInvitation(IEmployeeDetailReviewAndSendInvitationContainer container) => SendInvitationV2(container);

        public IEmployeeFlareOnboardingContainerResult ReviewAndSendInvitationV2(IEmployeeDetailReviewAndSendInvitationContainer container) => SendInvitationV2(container);

        /// <summary>The employee's latest invitation not cancelled; null when there is none.</summary>
        public IOnboardingEmployeeInviteContainerResult RetrieveOnboardingInvite(EmployeeSelfOnboardedContainer container)
        {
            SignedIn(container.UserToken);
            return Read<Invitation>("invitations.json").LastOrDefault(i => i.DataFileId == _database.Id && i.EmployeeId == container.EmployeeId && !i.Cancelled);
        }

        /// <summary>An employee invited has an invitation sent and not taken up; one not invited, none.</summary>
        public IOnboardingInviteStatusContainerResult RetrieveOnboardingInviteStatus(EmployeeSelfOnboardedContainer container)
        {
            var invited = RetrieveOnboardingInvite(container) != null;
            return new OnboardingInviteStatusContainerResult
            {
                Success = true,
                InviteStatusType = invited ? FlareOnboardingInvitationFlowType.Remote : FlareOnboardingInvitationFlowType.None,
                InviteStatus = invited ? FlareOnboardingInviteStatus.InviteLinkNotRegistered : FlareOnboardingInviteStatus.None,
            };
        }

        public IOnboardingCancelInviteContainerResult CancelInvite(EmployeeSelfOnboardedInviteContainer container)
        {
            SignedIn(container.UserToken);
            var invitations = Read<Invitation>("invitations.json");
            var invitation = invitations.FirstOrDefault(i => i.DataFileId == _database.Id && i.ProfileId == container.ProfileId && i.InstanceId == container.InstanceId && !i.Cancelled);
            if (invitation == null)
            {
                return new SendResult();
            }
            invitation.Cancelled = true;
            Write("invitations.json", invitations);
            return invitation;
        }

        public IOnboardingBenefitsStatusResult RetrieveBenefitsSignedUpStatus(EmployeeBenefitContainer container)
        {
            SignedIn(container.UserToken);
            return new SendResult { Success = true, BenefitStatus = FlareOnboardingBenefitsStatus.None };
        }

        public IFairWorkInformationStatementSettingResult RetrieveFairWorkInformationStatementSetting(FairWorkInfoStatementSettingContainer container)
        {
            SignedIn(container.UserToken);
            var settings = CompanySettings(Read<Settings>("settings.json"));
            return new FairWorkInformationStatementSettingResult { IsFwisOptedIn = settings.IsFwisOptedIn, IsInviteOnlyOnboardingEnabled = settings.IsInviteOnlyOnboardingEnabled };
        }

        public void SaveFairWorkInformationStatementSetting(FairWorkInfoStatementSettingContainer container)
        {
            SignedIn(container.UserToken);
            var all = Read<Settings>("settings.json");
            var settings = CompanySettings(all);
            settings.IsFwisOptedIn = container.IsFwisOptedIn;
            settings.IsInviteOnlyOnboardingEnabled = container.IsInviteOnlyOnboardingEnabled;
            Write("settings.json", all);
        }

        /// <summary>Partners are set up with the service on its own pages, so no file is one here.</summary>
        public IOnboardingPartnerResult CheckPartner(FairWorkInfoStatementSettingContainer container)
        {
            SignedIn(container.UserToken);
            return new SendResult();
        }

        public IEmployeeSelfOnboardingSuperFormPdfContainerResult RetrieveEmployeeSuperFormPdf(EmployeeSelfOnboardedContainer container) => NotOnboarded(container);

        public IEmployeeSelfOnboardingSnapshotPdfContainerResult RetrieveEmployeeSnapshotPdf(EmployeeSelfOnboardedContainer container) => NotOnboarded(container);

        public IEmployeeSelfOnboardingCheckOnboardedContainerResult CheckOnboarded(EmployeeSelfOnboardedContainer container)
        {
            SignedIn(container.UserToken);
            return new EmployeeSelfOnboardingCheckOnboardedContainerResult();
        }

        /// <summary>Keeps the company's default super fund that invitations offer.</summary>
        public void NotifySuperFundUpdate(PayrollSettingsContainer container)
        {
            SignedIn(container.UserToken);
            var all = Read<Settings>("settings.json");
            CompanySettings(all).SuperFund = container.UpdatedSuperFund;
            Write("settings.json", all);
        }

        private SendResult NotOnboarded(EmployeeSelfOnboardedContainer container)
        {
            SignedIn(container.UserToken);
            return new SendResult();
        }

        private Settings CompanySettings(List<Settings> all)
        {
            var settings = all.FirstOrDefault(s => s.DataFileId == _database.Id);
            if (settings == null)
            {
                all.Add(settings = new Settings { DataFileId = _database.Id });
            }
            return settings;
        }

        private static string SignedIn(string token) => OnlineServerFolder.UserOf(token) ?? throw new HuxleyLiveServicesException(ExceptionCodes.OnboardingServiceUnavailable);

        private static List<T> Read<T>(string name)
        {
            var file = Path.Combine(OnlineServerFolder.For("Onboarding"), name);
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(file)) : new List<T>();
        }

        private static void Write<T>(string name, List<T> items) => File.WriteAllText(Path.Combine(OnlineServerFolder.For("Onboarding"), name), JsonConvert.SerializeObject(items, Formatting.Indented));

        /// <summary>The service's plain answers: an invitation sent, nothing cancelled, no benefits, forms or partner.</summary>
        private class SendResult : IEmployeeFlareOnboardingContainerResult, IOnboardingCancelInviteContainerResult, IOnboardingBenefitsStatusResult, IOnboardingPartnerResult,
            IEmployeeSelfOnboardingSuperFormPdfContainerResult, IEmployeeSelfOnboardingSnapshotPdfContainerResult
        {
            public bool Success { get; set; }
            public int? EmployeeId { get; set; }
            public IEnumerable<string> ErrorDisplayMessages { get; } = new List<string>();
            public FlareOnboardingBenefitsStatus BenefitStatus { get; set; }
            public bool IsPartner => false;
            public string SuperFormBase64 => null;
            public string SnapshotPdfBase64 => null;
        }
    }
}
