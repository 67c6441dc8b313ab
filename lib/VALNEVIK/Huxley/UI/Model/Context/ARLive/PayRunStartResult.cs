/*
 * Wraps the validation results of starting a pay run; the list starts null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class PayRunStartResult
    {
        public List<IValidationResult> ValidationResults { get; set; }
    }
}
