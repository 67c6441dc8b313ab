using System.Drawing;

namespace VALNEVIK.Huxley.UI.Resources
{
    /// <summary>The program's pictures, drawn when first asked for.</summary>
    public static class Resources
    {
        private static Image _spinnerWhiteBackground;

        /// <summary>A grey ring on white, shown while a picture is being fetched.</summary>
        public static Image Spinner_WhiteBackground
        {
            get
            {
                if (_spinnerWhiteBackground == null)
                {
                    var bitmap = new Bitmap(32, 32);
                    using (var graphics = Graphics.FromImage(bitmap))
                    using (var pen = new Pen(Color.Gray, 3))
                    {
                        graphics.Clear(Color.White);
                        graphics.DrawArc(pen, 4, 4, 24, 24, 0, 270);
                    }
                    _spinnerWhiteBackground = bitmap;
                }
                return _spinnerWhiteBackground;
            }
        }

        /// <summary>The top of an invoice e-mail: the company's name and buttons to view and pay the invoice online.</summary>
        public static string InvoiceEmailTemplate =>
            "<p><b>*|company_name|*</b></p>" +
            "<p><a href=\"*|pay_url|*\">*|pay_now_button_text|*</a> &nbsp; <a href=\"*|view_url|*\">View invoice details</a></p>";
    }
}
