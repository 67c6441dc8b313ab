using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring template: whether changes made when recording from it are saved back, and whether it was made from a collected transaction.</summary>
    public interface IBusinessEventTemplate : IAggregateRoot
    {
        bool? SaveChanges { get; set; }
        bool IsCollected { get; set; }
    }
}
