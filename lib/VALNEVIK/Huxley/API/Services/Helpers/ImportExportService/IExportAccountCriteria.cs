/*
 * Export criteria for accounts: the balance month and FY, plus a thirteen-period option.
 */
namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    public interface IExportAccountCriteria : IExportCriteria
    {
        int BalanceAsOfMonth { get; set; }
        int BalanceAsOfFY { get; set; }
        ThirteenPeriodOptions ThirteenPeriodOption { get; set; }
    }
}
