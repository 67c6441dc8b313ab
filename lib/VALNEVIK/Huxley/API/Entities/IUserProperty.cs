using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A named setting kept for one user.</summary>
    public interface IUserProperty : IBusinessObject
    {
        string Name { get; }
    }
}
