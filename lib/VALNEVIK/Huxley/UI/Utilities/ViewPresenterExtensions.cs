using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class ViewPresenterExtensions
    {
        /// <summary>The screen the user is working in: the active window, or its active child window.</summary>
        public static Form GetActiveForm(this IUIViewPresenter presenter)
        {
            return Form.ActiveForm?.ActiveMdiChild ?? Form.ActiveForm;
        }

        /// <summary>The part of a screen that holds its controls.</summary>
        public static Control GetMainContainer(this Form form)
        {
            return form;
        }

        /// <summary>Turns off every control in the container.</summary>
        public static void DisableControls(this Control container)
        {
            foreach (Control control in container.Controls)
            {
                control.Enabled = false;
            }
        }
    }
}
