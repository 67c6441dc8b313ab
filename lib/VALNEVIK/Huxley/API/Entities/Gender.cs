namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A person's gender as recorded for payroll reporting.</summary>
    public enum Gender
    {
        Unspecified,
        NotSpecified = Unspecified,
        Male,
        Female,
        Indeterminate,
    }
}
