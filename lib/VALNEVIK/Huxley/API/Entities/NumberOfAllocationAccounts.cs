namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Into how many accounts an employee's pay is split, or split by percentage.</summary>
    public enum NumberOfAllocationAccounts
    {
        One = 1,
        Many,
        Percentage
    }
}
