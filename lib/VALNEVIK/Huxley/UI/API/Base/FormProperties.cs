using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>How a controller asks its form to look: the buttons shown, their texts and the answer when closed.</summary>
    public class FormProperties
    {
        public DialogResult DialogResult { get; set; }
        public FormButtonsStates FormButtonsState { get; set; }
        public bool ButtonEnabledCustom1 { get; set; }
        public string ButtonTextClose { get; set; }
        public string ButtonTextCustom1 { get; set; }
    }
}
