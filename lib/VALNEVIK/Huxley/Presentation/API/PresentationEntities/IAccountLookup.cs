using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A light lookup row of a ledger account.</summary>
    public interface IAccountLookup : ILookupKey
    {
    }
}
