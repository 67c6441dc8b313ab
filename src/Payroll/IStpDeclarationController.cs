/*
 * Declares the pay run identified by PayRunId under a declarer name and role. It returns
 * validation results instead of a single success flag.
 */
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
	public interface IStpDeclarationController : IControllerBusinessObject
	{
		IEnumerable<IValidationResult> DeclareStpPayRun(string declarerName, string userRole);
		Guid PayRunId { get; }
	}
}
