/*
 * Event delegate taking a sender and BatchStatusChangedEventArgs.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive
{
    public delegate void BatchStatusChangedEventHandler(object sender, BatchStatusChangedEventArgs e);
}
