using System.Drawing;
using System.Windows.Forms;

namespace BLECustomerFWUNew
{
    /// <summary>
    /// A rich text box without a background of its own, so the page's image shows through.
    /// </summary>
    public class TransparentRichTextBox : RichTextBox
    {
        const int WS_EX_TRANSPARENT = 0x20;

        public TransparentRichTextBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }
    }
}
