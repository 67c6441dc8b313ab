/*
 * Signature of a handler that receives progress reports from a sender.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public delegate void PercentCompletedEventHandler(object sender, PercentCompletedEventHandlerArgs args);
}
