using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A contact identifier: a letter that can be ticked on a card.</summary>
    public interface ITag : IAggregateRoot
    {
        string Name { get; set; }
        /// <summary>What the company uses the letter for.</summary>
        string Description { get; set; }
        /// <summary>Whether the tag is one of the letters every company file has.</summary>
        bool IsSystem { get; }
    }
}
