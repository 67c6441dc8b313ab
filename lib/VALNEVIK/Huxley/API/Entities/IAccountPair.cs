namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Two accounts to combine: the secondary one is merged into the primary one.</summary>
    public interface IAccountPair
    {
        IAccount PrimaryAccount { get; set; }
        IAccount SecondaryAccount { get; set; }
    }
}
