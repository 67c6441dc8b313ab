namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What the find-transactions screens load when they open.</summary>
    public interface IFindTransactionsContainer
    {
    }
}
