/*
 * Lists the outcomes of validating activation for an offline file.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Upload
{
    public enum OfflineFileActivationValidationResult
    {
        ValidationFailed = 0,

        NotActivated = 1,

        Activated = 2,

        ActivatedInUsImplementation = 3,

        /// <summary>
        /// An alias with the same value as Activated, so the two compare equal.
        /// </summary>
        ActivationConfirmed = Activated
    }
}
