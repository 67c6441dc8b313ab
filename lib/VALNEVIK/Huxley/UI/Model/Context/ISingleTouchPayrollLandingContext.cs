/*
 * Contract for the STP landing screen. It covers registration state, the onboarding result,
 * sending all pay events with a token, and a readiness check that returns validation results.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ISingleTouchPayrollLandingContext : IUIContext
    {
        bool IsStpRegistered { get; }
        void ProcessStpOnboardingResult(bool isOnboardingSuccessful);
        void SendAllPayEvents(string authToken);
        IEnumerable<IValidationResult> DoReadinessCheck();
    }
}
