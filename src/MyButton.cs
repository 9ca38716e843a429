using System.Drawing;
using System.Windows.Forms;

namespace CustomerFirmwareUpdater
{
    /// <summary>
    /// The pages' image button. Its focus rectangle is drawn only once ShowFocusRect is set.
    /// </summary>
    public class MyButton : Button
    {
        bool keepForeColor;

        public bool ShowFocusRect { get; set; }

        /// <summary>
        /// When set, a disabled button keeps its text in ForeColor over its disabled image instead
        /// of the system's grayed text.
        /// </summary>
        public bool EnabledSet
        {
            set { keepForeColor = value; }
        }

        protected override bool ShowFocusCues
        {
            get { return ShowFocusRect && Focused; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (Enabled || !keepForeColor)
            {
                base.OnPaint(e);
                return;
            }
            OnPaintBackground(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
