using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A named number setting kept for one user.</summary>
    public interface IUserPropertyInt : IBusinessObject
    {
        int Value { get; set; }
    }
}
