namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Into how many accounts an employee's pay is split, or split by percentage; Two and Three count the accounts a pay is split into.</summary>
    public enum NumberOfAllocationAccounts
    {
        One = 1,
        Two,
        Three,
        Many,
        Percentage
    }
}
