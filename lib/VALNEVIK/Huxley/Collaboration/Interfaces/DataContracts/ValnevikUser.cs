/*
 * Carries a signed-in user's name and id, plus a Guid-keyed map of company file availability that
 * starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>A user signed in to the online services.</summary>
    public class ValnevikUser
    {
        public string Username { get; set; }
        public Guid UserIdentifier { get; set; }
        public Dictionary<Guid, CompanyFileAvailability> CompanyFileAvailability { get; set; } = new Dictionary<Guid, CompanyFileAvailability>();
    }
}
