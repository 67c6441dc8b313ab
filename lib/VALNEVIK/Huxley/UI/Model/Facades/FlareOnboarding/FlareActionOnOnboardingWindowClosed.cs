namespace VALNEVIK.Huxley.UI.Model.Facades.FlareOnboarding
{
    /// <summary>What to do once the online onboarding window closes.</summary>
    public enum FlareActionOnOnboardingWindowClosed
    {
        None,
        PrefillEmployeeCard,
        OpenEmployeeInEditMode,
        ShowLegacyTimesheetPage,
        ShowNewProductPage
    }
}
