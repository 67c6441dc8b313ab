/*
 * Combines the base and declaration contracts with sending a pay event and fetching pay run
 * status, both using an auth token; checkExisting defaults to false. It also exposes reversal, ETP
 * reason and deprecation state.
 */
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll
{
	public interface IPayEmployeeController : IStpBaseController, IStpDeclarationController
	{
		bool SendPayEvent(string authToken);
		StpPayRunStatus GetStpPayRunStatus(string authToken, bool checkExisting = false);
		/// <summary>
		/// Redeclares PayRunId, which IStpDeclarationController also declares with the same Guid
		/// type.
		/// </summary>
		System.Guid PayRunId { get; }
		StpPayRunStatus OriginalEventStpPayRunStatus { get; }
		bool IsNewReversal { get; }
		EtpCodeType? EtpReasonCode { get; }
		bool IsStp1AndDeprecated { get; }
	}
}
