namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    using VALNEVIK.Huxley.UI.API.Base;

    /// <summary>
    /// Manages the UI required to load the main UI Views
    /// </summary>
    public interface ILaunchViewManager
    {
        /// <summary>
        /// Helper to show the UI View
        /// </summary>
        /// <param name="uiViewType">Type of the UI View.</param>
        /// <param name="pageTab">The page tab.</param>
        void ShowUIViewWithDefaultSetup(UIViewType uiViewType, object pageTab);
    }
}
