using System.Collections.Generic;

namespace VALNEVIK.Huxley.MsOffice.Integration.ExOutlook
{
    /// <summary>The contacts of one contact folder.</summary>
    public interface IExItems : IEnumerable<IExContactItem>
    {
        int Count { get; }
        /// <summary>A new contact of the folder, kept once saved.</summary>
        IExContactItem Add();
    }
}
