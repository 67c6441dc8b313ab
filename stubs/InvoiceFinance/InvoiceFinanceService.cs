// Stand-in for the invoice finance provider's online service. It cannot be reached here, so it
// offers nothing: every request fails as an unreachable online service does.
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.InvoiceFinance;
using VALNEVIK.Huxley.API.Services.InvoiceFinance;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.InvoiceFinance
{
    public class InvoiceFinanceService : IInvoiceFinanceService
    {
        public InvoiceFinanceService(CompanyFileDatabase database)
        {
        }

        public IInvoiceFinanceState GetInvoiceFinancialState(string sessionToken, string userId)
        {
            throw new HuxleyLiveServicesException(ExceptionCodes.InvoiceFinanceServiceUnavailable);
        }
    }
}
