namespace VALNEVIK.Huxley.API.Core.Warnings
{
    /// <summary>Codes of warnings a save can raise.</summary>
    public enum WarningType
    {
        None = 0,
        CannotModifyPayEmpInvTransExceedingTime = 1
    }
}
