/*
 * Gives validation three outcomes: Invalid, Valid, and a separate Retry value.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public enum ValidationResult
    {
        Invalid,
        Valid,
        Retry
    }
}
