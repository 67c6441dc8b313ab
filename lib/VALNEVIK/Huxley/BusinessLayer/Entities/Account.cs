using System;

namespace VALNEVIK.Huxley.BusinessLayer.Entities
{
    /// <summary>What every stored account carries beside its ledger details: the id it is known by outside the file.</summary>
    public abstract class Account
    {
        public Guid? UID { get; set; }
    }
}
