using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.FlareOnboarding
{
    public partial class EmployeeSelfOnboardingController
    {
        /// <summary>
        /// Opened on an employee's card, the invitation is to that employee: the card's names, and
        /// the e-mail and phone found as the review screen finds them (the card's first address,
        /// then the pay slip e-mail).
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            if (!(EntInfo.Id is int employeeId) || employeeId == 0 || !(Context.CreateService<ICardService>().GetItemById(employeeId) is IEmployee employee))
            {
                return;
            }
            var address = employee.Addresses != null && employee.Addresses.TryGetValue(1, out var first) ? first : null;
            var paySlipEmail = Context.CreateService<IIntEmployeePayrollDetailsService>().GetEmployeePayrollDetailsByEmployee(employeeId)?.PaySlipEmail;
            DataRecord.EmployeeId = employeeId;
            DataRecord.FirstName = employee.Name2 ?? string.Empty;
            DataRecord.FamilyName = employee.Name ?? string.Empty;
            DataRecord.EmailAddress = new[] { address?.Email, paySlipEmail }.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a)) ?? string.Empty;
            DataRecord.MobilePhone = new[] { address?.Phone01, address?.Phone02, address?.Phone03 }.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a)) ?? string.Empty;
        }

        /// <summary>Recording the screen sends the invitation as the user signed in online (asked to sign in first); the screen stays open unless it was sent.</summary>
        protected override bool SaveChangesProcessAllObjects(IEnumerable<IUIObject> filteredObjectsToSave)
        {
            new IdamAuthenticator(IdamClient.Instance, Context).LogInAndGetAuthToken(new CompanyFileInformation { CompanyFileName = Context.Company.CompanyName });
            return SendInvitation().success;
        }
    }
}
