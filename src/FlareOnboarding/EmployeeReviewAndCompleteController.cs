/*
 * Pre-fills an onboarding form record from an existing employee card and its payroll details,
 * sends a review-and-invite request built from that card, and writes edited form values back to
 * the card. The employee, payroll details and journey category are read from the entity parameters
 * at positions 0, 1 and 2, and the card address at index 1 supplies email, phone and postal
 * details. OnAfterInitializedController fills DataRecord, and ReviewAndSendInvitation then builds
 * a container through BuildOnboardingContainer, which adds superannuation, tax file and bank data
 * to the base fields. The outcome is reported in message boxes, and UpdateEmployeeDetails saves
 * the edited DataRecord back to the card.
 */
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Common.Filters;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Controls;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using System;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.FlareOnboarding
{
    /// <summary>
    /// Expects the entity info to carry a UIEmployee at parameter 0 and IEmployeePayrollDetails at
    /// parameter 1; BuildOnboardingContainer also reads a FlareOnboardingJourneyCategory at
    /// parameter 2.
    /// </summary>
    public class EmployeeReviewAndCompleteController : EmployeeSelfOnboardingControllerBase
    {
        public EmployeeReviewAndCompleteController()
        {
        }

        public EmployeeReviewAndCompleteController(IMessageBoxAlert messageBoxAlert) : base(messageBoxAlert)
        {
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            var employee = EntInfo.GetParameter<UIEmployee>(0);
            var employeePayDetail = EntInfo.GetParameter<IEmployeePayrollDetails>(1);
            var address = employee.GetCardAddressByIndex(1);
            // Takes the first non-blank value, address email before payslip email: a blank address
            // email with a payslip email set yields the payslip email, and both blank yields null,
            // which is stored below as an empty string.
            var email = new[] { address.Email, employeePayDetail.PaySlipEmail }.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a));
            // Takes the first non-blank of the three phone slots in order, so a blank Phone01 with
            // Phone02 filled yields Phone02.
            var phone = new[] { address.Phone01, address.Phone02, address.Phone03 }.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a));
            // The "as int?" conversion gives null when the entity id is not a boxed int.
            DataRecord.EmployeeId = EntInfo.Id as int?;
            // Null names are stored as empty strings, so the form record never holds null text for
            // these fields.
            DataRecord.FirstName = employee.Name2 ?? string.Empty;
            DataRecord.FamilyName = employee.LastName ?? string.Empty;
            DataRecord.EmailAddress = email ?? string.Empty;
            DataRecord.MobilePhone = phone ?? string.Empty;
            DataRecord.EmploymentBasis = employeePayDetail.StpEmploymentBasis;
            DataRecord.EmploymentCategory = employeePayDetail.EmploymentCategory;
        }

        /// <summary>
        /// Review and send invitation.
        /// </summary>
        public bool ReviewAndSendInvitation()
        {
            try
            {
                // The container is created as a dynamic instance of the review interface and
                // filled by this class's BuildOnboardingContainer override, which runs the base
                // fill first.
                var container = ARLiveDynamicType<IEmployeeDetailReviewAndSendInvitationContainer>.NewInstance();
                BuildOnboardingContainer(container);
                var result = FlareHelper.ReviewAndSendInvitation(container);
                // A null result returns false without showing any message.
                if (result is null)
                {
                    return false;
                }

                // Shows either the success box, using this class's caption and body overrides, or
                // the failure messages; the return value mirrors result.Success.
                ProcessErrorAndPopupMessage(result);
                return result.Success;
            }
            catch (HuxleyValidationException ex)
            {
                try
                {
                    // A validation exception with no results returns false silently; otherwise its
                    // localised text is shown and the method falls through to return false.
                    if (!ex.ValidationResults.Any()) return false;

                    Messager.Show(MessageBoxAlertType.Alert, ex.GetLocalisedValidationResultText(ProductProfile));
                }
                catch (Exception exception)
                {
                    // A failure while building or showing the validation message is only logged,
                    // and the method still returns false.
                    Logger.ErrorException(LOG_ERROR_MESSAGE_CALL_SERVICE, exception);
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and a generic failure alert is shown, and the
                // method returns false.
                Logger.ErrorException(LOG_ERROR_MESSAGE_CALL_SERVICE, ex);
                Messager.Show(MessageBoxAlertType.Alert, Languages.Employee_Self_onboarding_MessageBox_Body_Failed, Languages.Employee_Self_onboarding_MessageBox_Caption_Failed);
            }

            return false;
        }

        public override void BuildOnboardingContainer<T>(T container)
        {
            // The base call fills the acquiring-card name, surname, email and phone first; the
            // fields set below are specific to the review journey.
            base.BuildOnboardingContainer(container);

            // The as-cast gives null for a container that does not implement the review interface;
            // ReviewAndSendInvitation passes one that does.
            var self = container as IEmployeeDetailReviewAndSendInvitationContainer;
            var employee = EntInfo.GetParameter<UIEmployee>(0);
            var employeePayDetail = EntInfo.GetParameter<IEmployeePayrollDetails>(1);
            var type = EntInfo.GetParameter<FlareOnboardingJourneyCategory>(2);
            var employeeAddress = employee.GetCardAddressByIndex(1);

            self.EmployeeUID = employee.Uid;
            self.EmployeeId = DataRecord.EmployeeId;
            // Only the StpLinked category maps to journey type Employee; every other category maps
            // to EmployeeStp2.
            self.Type = type == FlareOnboardingJourneyCategory.StpLinked ? FlareOnboardingJourneyType.Employee : FlareOnboardingJourneyType.EmployeeStp2;
            self.Category = type;
            self.Gender = employeePayDetail.EmployeeGender;
            self.AddressLine = employeeAddress.Street;
            // Date of birth is sent as "yyyy-MM-dd" text, so 5 March 1990 becomes "1990-03-05"; a
            // null date leaves the field null.
            self.DateOfBirth = employeePayDetail.DateOfBirth?.ToString("yyyy-MM-dd");
            self.City = employeeAddress.City;
            self.State = employeeAddress.State;
            self.PostCode = employeeAddress.PostalCode;
            // A blank country or "Australia" is sent as "AUS"; any other value passes through
            // unchanged, so "New Zealand" stays as it is.
            self.Country = string.IsNullOrWhiteSpace(employeeAddress.Country) || employeeAddress.Country == "Australia" ? "AUS" : employeeAddress.Country;

            // Super fields are set only when the employee has a fund id and the lookup finds that
            // fund; otherwise they are left unset.
            if (employeePayDetail.SuperannuationFundId != null)
            {
                var employeeContribtionContainerService = Context.CreateService<ISuperannuationFundService>();
                var fund = employeeContribtionContainerService.GetItemById(employeePayDetail.SuperannuationFundId.Value);
                if (fund != null)
                {
                    self.SuperannuationType = (SuperannuationFundType)fund.FundType;
                    self.EmployerMembershipNumber = employeePayDetail.SuperannuationFundMembershipNumber;
                    // Industry funds are sent by product id alone; every other fund type sends
                    // ABN, product name, bank number, account number and electronic service
                    // address instead.
                    if (self.SuperannuationType == SuperannuationFundType.Industry_0)
                    {
                        self.SuperProductId = fund.SuperProductId;
                    }
                    else
                    {
                        self.SuperProductAbn = fund.SuperProductAbn;
                        self.SuperProductName = fund.SuperProductName;
                        self.SuperBankNumber = fund.BankNumber;
                        self.SuperAccountNumber = fund.AccountNumber;
                        self.ElectronicServiceAddress = fund.ElectronicServiceAddress;
                    }
                }
            }

            // Only checks that a tax file number is present, not its format.
            self.IsTfnValid = !string.IsNullOrEmpty(employeePayDetail.TaxFileNumber);
            self.PaymentMethod = employee.PaymentMethod;
            // Bank accounts are sent only for direct deposit; other payment methods leave
            // BankAccounts unset.
            if (employee.PaymentMethod == PayMethod.DirectDeposit)
            {
                var bankAccounts = employee.PayAllocations.Select(x =>
                {
                    var bankDetail = ARLiveDynamicType<ISuperBankDetail>.NewInstance();
                    bankDetail.AllocationIndex = x.Key;
                    bankDetail.AccountNumberAU = x.Value.BankingDetails.ABAAccountNumber;
                    bankDetail.AccountName = x.Value.BankingDetails.AccountName;
                    bankDetail.BankNumber = x.Value.BankingDetails.BankNumber;
                    // Fixed amounts are rounded down to whole units, so 150.75 becomes 150; other
                    // allocation types keep their amount unchanged.
                    bankDetail.AllocationAmount = x.Value.AllocationType == AllocationType.FixedAmount ? Math.Floor(x.Value.AllocationAmount) : x.Value.AllocationAmount;
                    bankDetail.AllocationType = x.Value.AllocationType;
                    return bankDetail;
                }).OrderBy(x => x.AllocationIndex).ToList();

                // As we define amount rule in above logic so get the last item and update it to wildcard
                var lastAllocation = bankAccounts.LastOrDefault();
                // With allocations keyed 1 and 2 both FixedAmount, allocation 2 is sent as
                // WhatIsLeft, still carrying its floored amount; an empty list is sent unchanged.
                if (lastAllocation != null)
                {
                    lastAllocation.AllocationType = AllocationType.WhatIsLeft;
                }

                self.BankAccounts = bankAccounts;
            }
        }

        /// <summary>
        /// These overrides replace the base success caption and body that
        /// ProcessErrorAndPopupMessage shows.
        /// </summary>
        protected override string GetInvitationSuccessMessageCaption() => Languages.EmployeeReviewDetails_Message_Caption;

        protected override string GetInvitationSuccessMessageBody() => Languages.EmployeeReviewDetails_Message_Body;

        /// <summary>
        /// Update employee.
        /// </summary>
        public void UpdateEmployeeDetails()
        {
            // Does nothing when the entity id is not an int.
            if (EntInfo.Id is int cardId)
            {
                var service = Context.CreateService<ICardContainerService>();
                var container = service.GetContainerObjectById(cardId);

                // A container with no Card is treated as deleted: an alert is shown and nothing is
                // saved.
                if (container.Card == null)
                {
                    Messager.Show(MessageBoxAlertType.Alert, LocalisationUtils.GetLocalisedText("CardDetail_CardDeleted", ProductProfile));
                    return;
                }

                try
                {
                    container.Card.Name2 = DataRecord.FirstName;
                    // FamilyName is written to Card.Name, whereas the form was loaded from the
                    // employee's LastName.
                    container.Card.Name = DataRecord.FamilyName;
                    // Uses address index 1, the same address the form values were loaded from.
                    var address = container.Card.Addresses[1];
                    // Whenever either field differs from the form, both the address email and the
                    // payslip email are set to the form value, so the two end up equal.
                    if (address.Email != DataRecord.EmailAddress ||
                        container.EmployeePayrollDetails.PaySlipEmail != DataRecord.EmailAddress)
                    {
                        address.Email = DataRecord.EmailAddress;
                        container.EmployeePayrollDetails.PaySlipEmail = DataRecord.EmailAddress;
                    }

                    // The phone is always saved to Phone01, even when it was loaded from Phone02
                    // or Phone03.
                    address.Phone01 = DataRecord.MobilePhone;

                    container.EmployeePayrollDetails.StpEmploymentBasis = DataRecord.EmploymentBasis;
                    container.EmployeePayrollDetails.EmploymentCategory = DataRecord.EmploymentCategory;
                    // Image removal is flagged when a card image entry exists but holds no image.
                    container.RemoveCardImage = container.CardImage != null && container.CardImage.Image == null;
                    // All changes are persisted in one call; any exception from it goes to the
                    // handlers below.
                    service.ProcessContainer(container);
                }
                catch (HuxleyValidationException ex)
                {
                    // Only the first validation result's code is shown; an exception with no
                    // results shows nothing.
                    if (ex.ValidationResults.Any())
                    {
                        var message = ex.ValidationResults.First().Code.GetLocalisedText(ProductProfile);
                        Messager.Show(MessageBoxAlertType.Alert, message);
                    }
                }
                catch (Exception ex)
                {
                    // Other failures are logged and a generic update-error alert is shown; nothing
                    // is returned to the caller.
                    Logger.ErrorException("Update employee failed", ex);
                    Messager.Show(MessageBoxAlertType.Alert, Languages.EmployeeReviewDetails_Update_Error_MessageBody);
                }
            }
        }
    }
}
