/*
 * Drives a notification window that shows an in-product announcement taken from entity parameter
 * 0. The announcement's URL fills the data source at initialisation. When the window closes, the
 * announcement is read again and reported as viewed on a background task.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    using System;
    using System.Drawing;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Controllers.ProductMessage;
    using VALNEVIK.Huxley.UI.Model.Facades.Update;

    public class InProductMessagingNotificationController : BaseController
    {
        private const string TitleNotificationWindow = "AccountRight Announcement";
        private readonly ProductMessageLogger _logger = new ProductMessageLogger();

        public UIInProductMessagingNotification DataSource { get; set; }

        protected override void OnAfterInitializedController()
        {
            var productMessage = this.GetData<IProductMessage>(0);
            this.DataSource = new UIInProductMessagingNotification(TitleNotificationWindow, productMessage.AnnouncementUrl);

        }

        public void FillBackGroundColor(Action<Color> fillRectangle)
        {
            fillRectangle(Color.FromArgb(249, 249, 249));
        }

        /// <summary>
        /// Throws when the parameter equals default(T), which is null for reference types such as
        /// IProductMessage.
        /// </summary>
        private T GetData<T>(int index)
        {
            T data = EntInfo.GetParameter<T>(index);
            if (Equals(data, default(T)))
            {
                throw new ArgumentNullException(string.Format("EntityInfo must have a parameter[{0}] as an {1}", index, typeof(T).Name));
            }

            return data;
        }

        public void PingBackServerOnClose(bool doNotShowAgain)
        {
            try
            {
                var productMessage = this.GetData<IProductMessage>(0);
                var messageHandler = new InProductMessaging(this.Context);
                // MessageViewed runs off the calling thread. The continuation is scheduled on the
                // caller's synchronization context, so its message box appears on that thread.
                Task.Factory.StartNew(() => messageHandler.MessageViewed(productMessage, doNotShowAgain))
                .ContinueWith(this.OnIgnoreComplete, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                // Only exceptions raised while setting up the task reach this handler, such as a
                // missing parameter; faults inside MessageViewed are seen by the continuation
                // instead.
                this._logger.Log(ex);
            }
        }

        private void OnIgnoreComplete(Task<SeenResponse> task)
        {
            // IsFaulted is checked first because reading Result on a faulted task throws; a null
            // response is also reported as an error.
            if (task.IsFaulted || task.Result == null)
            {
                MessageBox.Show("An error occurred while processing 'do not repeat message'!");
            }
        }
    }
}
