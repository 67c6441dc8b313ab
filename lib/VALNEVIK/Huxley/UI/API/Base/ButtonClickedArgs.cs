namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A click of a form button, and what the form does after it.</summary>
    public class ButtonClickedArgs
    {
        public ButtonClickedArgs(BaseFormButtons button)
        {
            Button = button;
        }

        public BaseFormButtons Button { get; }

        /// <summary>Whether other screens are told that records changed.</summary>
        public bool FireNotification { get; set; }

        public bool CloseForm { get; set; }
    }
}
