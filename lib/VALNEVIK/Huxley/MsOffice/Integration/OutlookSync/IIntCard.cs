using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.MsOffice.Integration.OutlookSync
{
    /// <summary>A card as the contact synchronisation reads and writes it: with its custom field values.</summary>
    public interface IIntCard : ICard
    {
        IList<ICardCustomFieldValue> CustomFieldValues { get; }
    }
}
