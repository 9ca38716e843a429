using System;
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

        /// <summary>
        /// Mono's LinkLabel keeps the index of its focused link when the pages give it a new
        /// LinkArea, and then fails on that index when the focus leaves, after LostFocus was
        /// raised: no link is left to unfocus then.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            try
            {
                base.OnLostFocus(e);
            }
            catch (IndexOutOfRangeException)
            {
            }
        }
    }
}
