using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An existing employee's reviewed details (address, birth date, super fund, tax file number given, bank accounts) and an invitation to finish onboarding online, sent as the signed-in user.</summary>
    public interface IEmployeeDetailReviewAndSendInvitationContainer : IEmployeeSelfOnboardingContainer
    {
        Guid EmployeeUID { get; set; }
        int? EmployeeId { get; set; }
        Gender Gender { get; set; }
        string AddressLine { get; set; }
        string DateOfBirth { get; set; }
        string City { get; set; }
        string State { get; set; }
        string PostCode { get; set; }
        string Country { get; set; }
        SuperannuationFundType SuperannuationType { get; set; }
        string EmployerMembershipNumber { get; set; }
        string SuperProductId { get; set; }
        string SuperProductAbn { get; set; }
        string SuperProductName { get; set; }
        string SuperBankNumber { get; set; }
        string SuperAccountNumber { get; set; }
        string ElectronicServiceAddress { get; set; }
        bool IsTfnValid { get; set; }
        PayMethod PaymentMethod { get; set; }
        List<ISuperBankDetail> BankAccounts { get; set; }
    }
}
