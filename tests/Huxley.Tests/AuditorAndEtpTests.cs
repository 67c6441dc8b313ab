/*
 * Tests two screens against a company file that each test seeds, saves and reopens: the company
 * data auditor (its reviews, report choice, account list and remembered dates) and the termination
 * payment benefit type dialog for one employee. The auditor's reviews and account list finish on
 * background work, so the tests pump the Windows Forms message loop in 10 ms steps until a result
 * arrives, giving up after 500 steps, about five seconds.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Accounts.CompanyDataAuditor;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using Xunit;

namespace Huxley.Tests
{
    public class AuditorAndEtpTests
    {
        /// <summary>
        /// Starts one review and waits for its completion callback, pumping messages so the
        /// callback can be delivered on this thread. If no completion arrives within the 500 steps,
        /// done is still null, reading its Result throws, and the test fails there. In these tests
        /// Result is true while the seeded data agrees with itself and false once it is changed to
        /// disagree.
        /// </summary>
        private static bool Review(CompanyDataAuditorController auditor, CompanyDataAuditorReviewOptions option)
        {
            RunWorkerCompletedEventArgs done = null;
            auditor.StartReview(option, (s, e) => done = e, null);
            for (var i = 0; i < 500 && done == null; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return (bool)done.Result;
        }

        [Fact]
        public void CompanyDataAuditorFindsBalancesTaxAndDatesThatDoNotAgreeWithTheTransactions()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var db = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var today = DateTime.Today;
                db.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors", CurrentBalance = 110m });
                db.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                db.Table<Account>().Add(new Account { Id = 3, AccountType = AccountType.Liability, SubType = SubAccountType.Liability, AccountNumber = "2310", Name = "GST Collected", CurrentBalance = 10m });
                db.Table<Account>().Add(new Account { Id = 4, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales", CurrentBalance = 100m });
                db.Table<Account>().Add(new Account { Id = 5, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Prepayments", LastReconcileDate = today });
                db.Table<AccountRegister>().Add(new AccountRegister { Id = 1, AccountId = 1, Year = today.Year, Month = today.Month, Activity = 110m });
                db.Table<AccountRegister>().Add(new AccountRegister { Id = 2, AccountId = 3, Year = today.Year, Month = today.Month, Activity = 10m });
                db.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = 1 });
                db.Table<TaxCode>().Add(new TaxCode { Id = 1, Code = "GST", Rate = 10, CollectedAccountId = 3 });
                db.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 1, InvoiceNumber = "00000001", DateOccurred = today, TotalAmount = 110m, TaxTotal = 10m,
                    Lines = new System.Collections.Generic.List<SaleLine> { new SaleLine { Id = 1, AccountId = 4, Amount = 100m, TaxCodeId = 1, TaxAmount = 10m, JobId = null } } });
                // Saving and reopening makes the controllers below read the seeded rows back from
                // the saved file.
                db.Save();
                file.Reopen();

                var auditor = file.Open<CompanyDataAuditorController>(UIViewType.CompanyDataAuditor, new EntityInfo(EditMode.New));
                auditor.InvokeInjectDataRecord(new UICompanyDataAuditorHelper());
                // The default end date is the last second of today: for today at midnight, that is
                // one day later minus one second, 23:59:59.
                Assert.Equal(today.AddDays(1).AddSeconds(-1), auditor.DataRecord.ToDate);
                auditor.DataRecord.FromDate = today.AddDays(-7);
                // Stores the week-back start date as the last-used one; a second auditor opened at
                // the end of the test must pick it up.
                auditor.SaveLastUsedDates();

                // The seeded figures agree: receivables 110 equals the register's 110 and the
                // sale's total, and the GST Collected balance of 10 equals 10% of the 100 sale
                // line and the line's tax of 10. The sale is dated today, so the first four
                // reviews pass.
                Assert.True(Review(auditor, CompanyDataAuditorReviewOptions.ARReconciliation));
                Assert.True(Review(auditor, CompanyDataAuditorReviewOptions.TaxAmountVarianceSales));
                Assert.True(Review(auditor, CompanyDataAuditorReviewOptions.TaxReconciliationExceptions));
                Assert.True(Review(auditor, CompanyDataAuditorReviewOptions.FutureDatedTransactions));
                // The only sale line has no job, and this review reports false.
                Assert.False(Review(auditor, CompanyDataAuditorReviewOptions.JobExceptionsInvoice));

                // The active company file is read again after Reopen and not taken from the
                // reference cast before it. The changes below are made in its tables without a
                // Save before the reviews run.
                db = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                db.Table<Account>().Single(a => a.Id == 1).CurrentBalance = 100m;
                // The receivables balance now differs from the register's 110, and a 9 tax on a
                // 100 line at a 10 rate differs from the 10 expected. That one tax change makes
                // both tax reviews fail.
                db.Table<SaleEvent>().Single().Lines[0].TaxAmount = 9m;
                // A second sale dated three days ahead makes the future-dated review fail.
                db.Table<SaleEvent>().Add(new SaleEvent { Id = 2, InvoiceNumber = "00000002", DateOccurred = today.AddDays(3) });
                Assert.False(Review(auditor, CompanyDataAuditorReviewOptions.ARReconciliation));
                Assert.False(Review(auditor, CompanyDataAuditorReviewOptions.TaxAmountVarianceSales));
                Assert.False(Review(auditor, CompanyDataAuditorReviewOptions.TaxReconciliationExceptions));
                Assert.True(Review(auditor, CompanyDataAuditorReviewOptions.POSOutlet));
                Assert.False(Review(auditor, CompanyDataAuditorReviewOptions.FutureDatedTransactions));

                var parameters = new VALNEVIK.Huxley.RF.API.Core.ViewModels.RFDataParameterCollection();
                // Asking for the purchases tax variance review gives the grouped variance
                // exceptions report type, and the call fills the empty parameter collection passed
                // to it.
                Assert.Equal(ReportTypes.CDA_Tax_Amount_Variance_Exceptions_Grouped, auditor.GetReportTypeAndSetDataParams(CompanyDataAuditorReviewOptions.TaxAmountVariancePurchases, parameters));

                // The list fills after the call returns, so the loop waits until it has rows.
                var list = auditor.GetAccountList();
                for (var i = 0; i < 500 && list.Count == 0; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // Of the five seeded accounts, only three are listed, in this order: the bank
                // account, the account with a reconcile date and the GST liability. Trade Debtors
                // (the receivables default) and Sales (the revenue account) are left out.
                Assert.Equal(new[] { "Cheque Account", "Prepayments", "GST Collected" }, list.Cast<UIAccountSummary>().Select(a => a.AccountName));

                // A new auditor starts from the dates saved at the top of the test, not a default.
                var again = file.Open<CompanyDataAuditorController>(UIViewType.CompanyDataAuditor, new EntityInfo(EditMode.New));
                again.InvokeInjectDataRecord(new UICompanyDataAuditorHelper());
                Assert.Equal(today.AddDays(-7), again.DataRecord.FromDate);
            }
        }

        [Fact]
        public void EtpBenefitTypeDialogOffersCodesOfEachBenefitTypeForTheEmployee()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var db = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The dialog is opened with the employee id 7 as its key, which is different from
                // the payroll details' own id of 1.
                db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails { Id = 1, EmployeeId = 7, AnnualSalary = 52000m });
                db.Save();
                file.Reopen();

                var etp = file.Open<ETPBenefitTypeController>(UIViewType.ETPBenefitType, new EntityInfo(new object[] { 7 }));

                Assert.Equal(52000m, etp.EmployeePayrollDetailsEPS.BusinessObject.AnnualSalary);
                Assert.Null(etp.EtpInformation.EtpCode);
                // Each read of EtpInformation returns the same instance, so changes made to it are
                // kept between reads.
                Assert.Same(etp.EtpInformation, etp.EtpInformation);
                // There are four benefit types, listed by name in alphabetical order.
                Assert.Equal(new[] { "Arm's length termination", "Cash out of unused leave", "Genuine redundancy", "Invalidity or early retirement scheme" },
                    etp.GetEtpBenefitTypeList().Select(p => p.Value));
                Assert.Equal(EtpCodeType.D, etp.GetDefaultEtpCodeTypeForEtpBenefitType(EtpBenefitType.GenuineRedundancy));
                Assert.Equal(EtpCodeType.T, etp.GetDefaultEtpCodeTypeForEtpBenefitType(EtpBenefitType.CashOut));
                Assert.True(etp.IsEtpCodeACodeOfBenefitType(EtpCodeType.K, EtpBenefitType.InvalidityOrEarlyRetirementScheme));
                Assert.False(etp.IsEtpCodeACodeOfBenefitType(EtpCodeType.D, EtpBenefitType.ArmsLengthTermination));
                // A null code belongs to no benefit type.
                Assert.False(etp.IsEtpCodeACodeOfBenefitType(null, EtpBenefitType.CashOut));
                // The text is the code's letter, " - ", and its benefit type's name. A null code
                // gives an empty string.
                Assert.Equal("T - Cash out of unused leave", etp.GetTextForEtpCode(EtpCodeType.T));
                Assert.Equal(string.Empty, etp.GetTextForEtpCode(null));
            }
        }
    }
}
