using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One of the named custom lists of a card kind or of items.</summary>
    public interface ICustomList : IAggregateRoot
    {
        CustomListType Type { get; set; }
        int Index { get; set; }
        /// <summary>Which of the three lists of its kind this is, from 0.</summary>
        int ListIndex { get; }
        string Name { get; set; }
    }
}
