namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An account as the export writes it.</summary>
    public interface IAccountDetails : IAccount
    {
    }
}
