using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A light lookup row of a record, known by the record's id.</summary>
    public interface ILookupKey
    {
        int Id { get; }
    }
}
