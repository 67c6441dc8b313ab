using System.Linq;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive;
using Xunit;

namespace Huxley.Tests
{
    public class AuditorAndEtpTests
    {
        [Fact]
        public void EtpBenefitTypeDialogOffersCodesOfEachBenefitTypeForTheEmployee()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var db = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails { Id = 1, EmployeeId = 7, AnnualSalary = 52000m });
                db.Save();
                file.Reopen();

                var etp = file.Open<ETPBenefitTypeController>(UIViewType.ETPBenefitType, new EntityInfo(new object[] { 7 }));

                Assert.Equal(52000m, etp.EmployeePayrollDetailsEPS.BusinessObject.AnnualSalary);
                Assert.Null(etp.EtpInformation.EtpCode);
                Assert.Same(etp.EtpInformation, etp.EtpInformation);
                Assert.Equal(new[] { "Arm's length termination", "Cash out of unused leave", "Genuine redundancy", "Invalidity or early retirement scheme" },
                    etp.GetEtpBenefitTypeList().Select(p => p.Value));
                Assert.Equal(EtpCodeType.D, etp.GetDefaultEtpCodeTypeForEtpBenefitType(EtpBenefitType.GenuineRedundancy));
                Assert.Equal(EtpCodeType.T, etp.GetDefaultEtpCodeTypeForEtpBenefitType(EtpBenefitType.CashOut));
                Assert.True(etp.IsEtpCodeACodeOfBenefitType(EtpCodeType.K, EtpBenefitType.InvalidityOrEarlyRetirementScheme));
                Assert.False(etp.IsEtpCodeACodeOfBenefitType(EtpCodeType.D, EtpBenefitType.ArmsLengthTermination));
                Assert.False(etp.IsEtpCodeACodeOfBenefitType(null, EtpBenefitType.CashOut));
                Assert.Equal("T - Cash out of unused leave", etp.GetTextForEtpCode(EtpCodeType.T));
                Assert.Equal(string.Empty, etp.GetTextForEtpCode(null));
            }
        }
    }
}
