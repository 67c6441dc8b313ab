/*
 * Choices offered when confirming a bank register action.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public enum BankRegisterConfirmAction
    {
        Apply,
        OpenRegister,
        Cancel
    }
}
