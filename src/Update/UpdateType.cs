namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    /// <summary>
    /// The type of updates - for the new update service
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// The unsupported
        /// </summary>
        Unsupported,
        /// <summary>
        /// The client installer
        /// </summary>
        ClientInstaller,
        /// <summary>
        /// The full installer
        /// </summary>
        FullInstaller,
        None
    }
}
