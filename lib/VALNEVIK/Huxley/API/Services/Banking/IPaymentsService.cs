using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Banking
{
    /// <summary>Electronic payments: the bank file formats a payment can be sent in, the checks before sending, and the bank file itself.</summary>
    public interface IPaymentsService : IServiceBase
    {
        IEnumerable<IBankFileFormatOptions> GetBankFormatOptions(ICashPaymentEvent payment);
        IBankFileFormatOptions GetOnlineBankFormatOption();
        IEnumerable<IValidationResult> Validate(ICashPaymentEvent payment, DateTime bankProcessingDate, DateTime transmissionDate, DateTime systemProcessingDate, IBankFileFormatOptions bankFormatOptions);
        byte[] CreateBankFile(ICashPaymentEvent payment, DateTime bankProcessingDate);
    }
}
