namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The area of the program a validation result comes from.</summary>
    public enum UIValidationCode
    {
        None,
        BankingError,
        Required,
        ValueCannotBeBlank,
        ControlRequired = Required,
        RequiredField = Required
    }
}
