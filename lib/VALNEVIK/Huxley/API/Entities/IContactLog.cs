using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A note of one contact with a card's person or business.</summary>
    public interface IContactLog : IAggregateRoot
    {
        int CardId { get; set; }
        DateTime ContactDate { get; set; }
        string Contact { get; set; }
        string Notes { get; set; }
        DateTime? RecontactDate { get; set; }
    }
}
