/*
 * Builds the content of an ATO file as a string from a software identifier and taxable payment
 * settings.
 */
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.Reporting.ContractorPayments;

namespace VALNEVIK.Huxley.API.Services.ReadRepositories
{
    public interface IContractorPaymentsService : IServiceBase
    {
        string GenerateATOFileContent(string softwareIdentifier, ITaxablePaymentSettings settings);
    }
}
