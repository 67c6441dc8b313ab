using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>An online company file as the online service lists it.</summary>
    public class CloudFileDisplayInfo
    {
        public Guid Id { get; set; }

        public bool IsReadOnly { get; set; }
    }
}
