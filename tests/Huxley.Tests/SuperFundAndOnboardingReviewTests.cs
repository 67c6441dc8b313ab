/*
 * Works the employee review screen of the onboarding journey and the superannuation fund detail
 * screen through their controllers instead of clicks. Employee writes a card and its payroll
 * details straight to the database. Review then opens the review controller on them for the
 * STP-linked journey, so both review tests start from stored data. The fund tests open the fund
 * detail controller in new-record mode and set its data record. They then either save and reopen
 * to read the stored fund, or check how setting one field or the fund type clears others.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.FlareOnboarding;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using Xunit;

namespace Huxley.Tests
{
    public class SuperFundAndOnboardingReviewTests
    {
        /// <summary>An employee card (address 1 with only a second phone) and its payroll details with a payslip e-mail.</summary>
        private static Card Employee(CompanyFileDatabase db)
        {
            var card = new Card { Id = db.NextId<Card>(), Type = CardType.Employee, CardID = "E1", Name = "Ruiz", Name2 = "Ana" };
            // Only the second phone of address 1 is set. The review shows it as the mobile phone,
            // and once saved the card holds it as the first phone.
            card.Addresses[1] = new Address { Phone02 = "0400 111 222" };
            db.Table<Card>().Add(card);
            // The payroll details hold the payslip e-mail, which the review reads as the
            // employee's e-mail address.
            db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails { Id = db.NextId<EmployeePayrollDetails>(), EmployeeId = card.Id, PaySlipEmail = "ana@old.example" });
            db.Save();
            return card;
        }

        private static EmployeeReviewAndCompleteController Review(OpenCompanyFile file, Card card)
        {
            var db = ((UIContext)file.Context()).Database;
            // Single assumes exactly one payroll details row per employee. The card is wrapped in
            // a UIEmployee and passed with those details and the journey category.
            var details = db.Table<EmployeePayrollDetails>().Single(d => d.EmployeeId == card.Id);
            return file.Open<EmployeeReviewAndCompleteController>(UIViewType.EmployeeReviewAndComplete, new EntityInfo(null, card.Id, new UIEmployee(card), details, FlareOnboardingJourneyCategory.StpLinked));
        }

        [Fact]
        public void Reviewing_an_employee_completes_the_card_and_payroll_details_kept_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var card = Employee(((UIContext)file.Context()).Database);
                var review = Review(file, card);
                // Before any edit, the review fills the e-mail from the payslip e-mail and the
                // mobile from the second phone.
                Assert.Equal("ana@old.example", review.DataRecord.EmailAddress);
                Assert.Equal("0400 111 222", review.DataRecord.MobilePhone);

                review.DataRecord.FamilyName = "Ruiz Diaz";
                review.DataRecord.EmailAddress = "ana@example.com";
                review.DataRecord.EmploymentBasis = StpEmploymentBasis.PartTime;
                // UpdateEmployeeDetails writes the edits, and the file is reopened so that a new
                // review reads only what was stored.
                review.UpdateEmployeeDetails();
                file.Reopen();

                var db = ((UIContext)file.Context()).Database;
                // The stored card is read back directly, so the move from Phone02 to Phone01 can
                // be checked on it; the e-mail edit must also reach the payslip e-mail.
                var stored = db.Table<Card>().Single(c => c.Id == card.Id);
                var reopened = Review(file, stored);
                Assert.Equal("Ruiz Diaz", reopened.DataRecord.FamilyName);
                Assert.Equal("ana@example.com", reopened.DataRecord.EmailAddress);
                Assert.Equal("0400 111 222", stored.Addresses[1].Phone01);
                Assert.Equal(StpEmploymentBasis.PartTime, reopened.DataRecord.EmploymentBasis);
                Assert.Equal("ana@example.com", db.Table<EmployeePayrollDetails>().Single(d => d.EmployeeId == card.Id).PaySlipEmail);
            }
        }

        [Fact]
        public void The_review_sends_fixed_amounts_in_whole_dollars_and_the_last_bank_account_as_what_is_left()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var db = ((UIContext)file.Context()).Database;
                var card = Employee(db);
                // Direct deposit with two allocations: slot 2 at 40 percent and slot 1 a fixed
                // 250.75. These are set only on the card object passed to Review, after Employee
                // saved it.
                card.PaymentMethod = PayMethod.DirectDeposit;
                card.PayAllocations[2] = new PayAllocation { AllocationType = AllocationType.Percent, AllocationAmount = 40 };
                card.PayAllocations[1] = new PayAllocation { AllocationType = AllocationType.FixedAmount, AllocationAmount = 250.75m };
                var review = Review(file, card);

                // The container is a dynamic instance of the onboarding container interface, and
                // BuildOnboardingContainer fills it.
                var container = ARLiveDynamicType<IEmployeeDetailReviewAndSendInvitationContainer>.NewInstance();
                review.BuildOnboardingContainer(container);
                Assert.Equal(FlareOnboardingJourneyType.Employee, container.Type);
                // No tax file number was given, so it is reported as not valid.
                Assert.False(container.IsTfnValid);
                // Accounts come out ordered by allocation index, 1 then 2. The fixed 250.75 is
                // sent as 250, whole dollars, and the last account's 40 percent is sent as what is
                // left.
                Assert.Equal(new[] { 1, 2 }, container.BankAccounts.Select(b => b.AllocationIndex));
                Assert.Equal(250m, container.BankAccounts[0].AllocationAmount);
                Assert.Equal(AllocationType.WhatIsLeft, container.BankAccounts[1].AllocationType);
            }
        }
    

        [Fact]
        public void A_self_managed_fund_is_kept_and_shown_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var fund = file.Open<SuperannuationFundDetailController>(UIViewType.SuperannuationFundDetail, new EntityInfo(EditMode.New));
                // A new fund's type can still be changed.
                Assert.True(fund.IsFundTypeChangeable);
                fund.DataRecord.SuperProductAbn = "53004085616";
                // SetFundType(false) is read back after reopening as SelfManaged. The description
                // and bank details set after it are stored with the fund.
                fund.SetFundType(false);
                fund.DataRecord.Description = "Smith Family Super";
                fund.DataRecord.BankNumber = "062-000";
                fund.DataRecord.AccountNumber = "12345678";
                fund.DataRecord.ElectronicServiceAddress = "SMSFESA";
                // SaveChanges takes the records to save and reports the outcome in SaveSuccess,
                // which must be true.
                Assert.True(fund.SaveChanges(new[] { fund.DataRecord }).SaveSuccess);
                file.Reopen();

                // Single expects the save to have written exactly one fund, whose id opens the
                // stored record.
                var id = ((UIContext)file.Context()).Database.Table<SuperannuationFund>().Single().Id;
                var reopened = file.Open<SuperannuationFundDetailController>(UIViewType.SuperannuationFundDetail, new EntityInfo(null, id));
                Assert.Equal("Smith Family Super", reopened.DataRecord.Description);
                Assert.Equal(SuperannuationFundType.SelfManaged, reopened.DataRecord.FundType);
                Assert.Equal("53004085616", reopened.DataRecord.SuperProductAbn);
                Assert.Equal("12345678", reopened.DataRecord.AccountNumber);
                // Once the fund is stored, its type can no longer be changed.
                Assert.False(reopened.IsFundTypeChangeable);
            }
        }

        [Fact]
        public void Without_the_fund_list_service_an_apra_fund_name_keeps_no_product_details_and_switching_type_clears_the_other_fields()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var fund = file.Open<SuperannuationFundDetailController>(UIViewType.SuperannuationFundDetail, new EntityInfo(EditMode.New));
                // With no fund list service, the fund list is empty, the service is reported
                // unavailable and exactly one electronic service address is offered.
                Assert.Empty(fund.SuperFundList);
                Assert.False(fund.IsMPoweredServiceAvailable);
                Assert.Single(fund.ElectronicServiceAddressList);

                fund.DataRecord.SuperProductId = "ABC0001AU";
                fund.DataRecord.SuperFundIdentifier = "USI1";
                // Setting a product name that matches no listed fund clears the product id and
                // fund identifier set just before it, so the order of these three assignments
                // matters.
                fund.DataRecord.SuperProductName = "Unknown Fund";
                Assert.Null(fund.DataRecord.SuperProductId);
                Assert.Null(fund.DataRecord.SuperFundIdentifier);

                fund.DataRecord.Website = "example.com";
                // ResetNonFundTypeData(false) leaves the website as an empty string, not null.
                fund.ResetNonFundTypeData(false);
                Assert.Equal(string.Empty, fund.DataRecord.Website);
                fund.DataRecord.SuperFundIdentifier = "USI2";
                fund.DataRecord.IsPaySuperFund = true;
                // SetFundType(false) also clears the fund identifier set just before it. Pay super
                // stays editable and the instruction shows the read-only text.
                fund.SetFundType(false);
                Assert.Null(fund.DataRecord.SuperFundIdentifier);
                Assert.True(fund.IsPaySuperEditable);
                Assert.Equal(VALNEVIK.Huxley.UI.Resources.Languages.SuperannuationFundDetail_LiveSuperInstruction_Readonly, fund.LiveSuperInstruction);
            }
        }
    }
}
