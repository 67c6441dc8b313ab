/*
 * Controller for the announcement notification window. It reads the product message passed as the
 * first view parameter and exposes a fixed title and the message address as DataSource. When the
 * window closes, it either stores the don't-show-again choice on a local message or reports the
 * message as seen to the server in the background.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Update;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class InProductMessagingNotificationController : BaseController
    {
        private const string TitleNotificationWindow = "AccountRight Announcement";
        public UIInProductMessagingNotification DataSource { get; set; }
        private readonly ProductMessageLogger _logger = new ProductMessageLogger();

        protected override void OnAfterInitializedController()
        {
            // Runs once EntInfo holds the view parameters. A missing message makes GetData throw
            // ArgumentNullException.
            var productMessage = GetData<IProductMessage>(0);
            DataSource = new UIInProductMessagingNotification(TitleNotificationWindow, productMessage.AnnouncementUrl);
        }

        public void FillBackGroundColor(Action<Color> fillRectangle)
        {
            fillRectangle(Color.FromArgb(249, 249, 249));
        }

        private T GetData<T>(int index)
        {
            var t = EntInfo.GetParameter<T>(index);
            // For reference types this rejects null. For value types it also rejects the default
            // value, such as 0 for int.
            if (Equals(t, default(T)))
            {
                throw new ArgumentNullException(string.Format("EntityInfo must have a parameter[{0}] as an {1}", index, typeof(T).Name));
            }
            return t;
        }

        public void PingBackServerOnClose(bool doNotShowAgain)
        {
            try
            {
                var productMessage = GetData<IProductMessage>(0);
                // Local messages never go to the server. The choice is stored on the object
                // itself, so the code that opened the dialog can read it afterwards.
                if (productMessage is LocalMessageEntity localMessage)
                {
                    localMessage.DontShowAgain = doNotShowAgain;
                    return;
                }
                var messageHandler = new InProductMessaging(Context);
                // MessageViewed returns null instead of throwing on failure. OnIgnoreComplete runs
                // on the UI context to report either kind of failure.
                Task.Factory.StartNew(() => messageHandler.MessageViewed(productMessage, doNotShowAgain))
                    .ContinueWith(OnIgnoreComplete, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception exception)
            {
                _logger.Log(exception);
            }
        }

        private void OnIgnoreComplete(Task<SeenResponse> task)
        {
            // IsFaulted is checked first, so Result is never read from a faulted task.
            if (task.IsFaulted || task.Result == null) { MessageBox.Show("An error occurred while processing 'do not repeat message'!"); }
        }

    }
}
