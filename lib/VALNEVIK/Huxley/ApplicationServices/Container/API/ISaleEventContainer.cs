using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An invoice being entered or changed, with what the screen needs to know about it.</summary>
    public interface ISaleEventContainer : IObjectContainer
    {
        /// <summary>Whether any of the invoice's postings has been reconciled with a bank statement.</summary>
        bool IsSaleEventReconciled { get; }
    }
}
