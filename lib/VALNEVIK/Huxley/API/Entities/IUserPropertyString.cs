using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A named text setting kept for one user.</summary>
    public interface IUserPropertyString : IUserProperty
    {
        string Value { get; set; }
    }
}
