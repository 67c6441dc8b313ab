/*
 * Asks for a user's invoice finance state by session token and user id.
 */
using VALNEVIK.Huxley.API.Entities.InvoiceFinance;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.InvoiceFinance
{
    public interface IInvoiceFinanceService : IServiceBase
    {
        IInvoiceFinanceState GetInvoiceFinancialState(string sessionToken, string userId);
    }
}
