/*
 * A service contract with two calls: one reads the status of a pay run, and the other takes a
 * declaration container and returns a sequence of validation results.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The pay run being processed.</summary>
    public interface IPayRunContainerService : IServiceBase
    {
        PayRunStatus GetPayRunStatus();
        IEnumerable<IValidationResult> DeclareStpPayRun(DeclareStpPayRunContainer container);
    }
}
