using System.Windows.Forms;

namespace BLECustomerFWUNew
{
    /// <summary>
    /// A link label whose focus rectangle is drawn only once ShowFocusRect is set.
    /// </summary>
    public class UILinkLabel : LinkLabel
    {
        public bool ShowFocusRect { get; set; }

        protected override bool ShowFocusCues
        {
            get { return ShowFocusRect && Focused; }
        }
    }
}
