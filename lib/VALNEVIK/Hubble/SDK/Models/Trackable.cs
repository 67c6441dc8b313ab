using System.Collections.Generic;

namespace VALNEVIK.Hubble.SDK.Models
{
    /// <summary>One telemetry event: its name, the reference it correlates with, and its observations.</summary>
    public class Trackable
    {
        public Trackable(string name, string reference, IDictionary<string, string> observations)
        {
            Name = name;
            Reference = reference;
            Observations = new Dictionary<string, string>(observations);
        }

        public string Name { get; }

        public string Reference { get; }

        public IDictionary<string, string> Observations { get; }
    }
}
