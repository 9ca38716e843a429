/*
 * Shows a borderless, draggable step of the updater that tells the user how to put a device into
 * Bluetooth pairing mode, then waits in the background until that device's GATT service can be
 * opened. On Load the texts, pictures and positions are chosen by the dock PID from
 * Common.updateInfo, and the background worker is started; on Shown the header is shrunk to fit
 * and the two buttons are placed from the form size. The worker polls Bluetooth LE devices. When
 * one whose id contains the mouse PID accepts notifications and the start frame, the worker leaves
 * the service, both characteristics and a derived address in Common and enables Next through
 * EnableMyButton. Next and Skip/Cancel write the following page into Common.NextPage and close the
 * form, while Shown first sets it to Close so any other way of closing leaves that value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using Windows.Storage.Streams;
using BLECustomerFWUNew.Resx;
using System.Diagnostics;
using System.Threading;
using CustomerFirmwareUpdater;


namespace BLECustomerFWUNew
{
    public partial class ConectAtherisMS : Form
    {
        /// <summary>
        /// Win32 keyboard injection, used only by TurnOffCAPSLOCK to send a press and a release of
        /// one key.
        /// </summary>
        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Matches the signature of EnableMyBTN so that method can be passed to Control.Invoke.
        /// </summary>
        delegate void EnableCtrldelegate(MyButton ctrl, bool enable, Image img);

        /// <summary>
        /// Runs on the control's UI thread when EnableMyButton marshals to it, and applies both the
        /// enabled state and the given background image.
        /// </summary>
        void EnableMyBTN(MyButton ctrl, bool enable, Image image)
        {

            ctrl.Enabled = enable;
            ctrl.BackgroundImage = image;
        }

        /// <summary>
        /// Can be called from any thread; the worker calls it after a successful connection.
        /// </summary>
        void EnableMyButton(MyButton ctrl, bool enable, Image img)
        {
            // Off the UI thread the call is sent to EnableMyBTN through Invoke and blocks until it
            // returns; on the UI thread only Enabled is changed and img is not applied.
            if (ctrl.InvokeRequired)
            {
                EnableCtrldelegate MyDelegate = EnableMyBTN;
                ctrl.Invoke(MyDelegate, new object[] { ctrl, enable ,img} );
            }
            else
            {
                ctrl.Enabled = enable;
            }

        }
        /// <summary>
        /// Mouse position at the last MouseDown, in the client coordinates of whichever control
        /// raised it; MouseMove measures drag distance from it.
        /// </summary>
        private Point lastPoint;
        /// <summary>
        /// Stored from the constructor.
        /// </summary>
        DeviceInterface device;
        /// <summary>
        /// Virtual-key code passed to keybd_event when CapsLock has to be toggled off.
        /// </summary>
        byte vk_caps = 0x14;

        /// <summary>
        /// Win32 flag marking the injected key event as an extended key.
        /// </summary>
        uint KEYEVENTF_EXTENDEDKEY = 0x0001;

        /// <summary>
        /// Win32 flag that makes the second injected event a key release.
        /// </summary>
        uint KEYEVENTF_KEYUP = 0x0002;
        /// <summary>
        /// Holds the process started when the Bluetooth settings link is clicked.
        /// </summary>
        Process btpair;
        public ConectAtherisMS(DeviceInterface device)
        {
            this.device = device;
            // The device is stored before InitializeComponent, so it is already set when any
            // designer-wired handler runs.
            InitializeComponent();
        }
        private void ConectAtherisMS_Load(object sender, EventArgs e)
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            this.buttonCancel.ForeColor = Common.btnfontcolor;
            // The upper-cased Title resource is used as a format string with the upper-cased
            // product name as its argument; the window caption is then copied from the label so
            // both match.
            this.labelHeader.Text = string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            this.Text = this.labelHeader.Text;
            this.labelHeader.ForeColor = Common.greendarktheme;
            // Next starts disabled with its disabled picture; only the background worker enables
            // it, after a device has been connected.
            this.buttonNext.Enabled = false;
            this.buttonNext.BackgroundImage = Properties.Resources.button_update_disabled;

            // The IsBusy check keeps RunWorkerAsync from being called on a worker that is already
            // running, which BackgroundWorker rejects with an exception.
            if (!this.backgroundWorkerCheckMSconn.IsBusy)
            {
                this.backgroundWorkerCheckMSconn.RunWorkerAsync();
            }
            this.buttonCancel.Text = ResourceStr.skip;
            this.buttonNext.Text = ResourceStr.next;
            // Each branch below is chosen by the dock PID string and sets the background picture,
            // the instruction texts and small shifts of the designer positions; a PID that matches
            // no branch takes the final else.
            if (Common.updateInfo.GetDockPID() == "0249")
            {
                this.BackgroundImage = Properties.Resources.connprotype;
                this.labelswitchtobt.Text = ResourceStr.switchkbtobt;
                // Moves the label 10 px up, from the designer Y of 81 to 71; the other controls in
                // this branch are shifted the same way.
                this.labelswitchtobt.Location = new Point(this.labelswitchtobt.Location.X, this.labelswitchtobt.Location.Y - 10);
                this.rtbenterpairingmode.Text = ResourceStr.kbenterpairingmode;
                this.rtbenterpairingmode.Location = new Point(this.rtbenterpairingmode.Location.X, this.rtbenterpairingmode.Location.Y - 10);
                this.linkLabelopenbtsetting.Text = ResourceStr.openbtsetting + ResourceStr.pairProtype;
                // The link text is two resources joined, so the clickable part is found by
                // searching the whole text for btsettingstr, and LinkArea covers only that
                // substring.
                int index = this.linkLabelopenbtsetting.Text.IndexOf(ResourceStr.btsettingstr);
                linkLabelopenbtsetting.LinkArea = new LinkArea(index, ResourceStr.btsettingstr.Length);
                this.linkLabelopenbtsetting.Location = new Point(this.linkLabelopenbtsetting.Location.X, this.linkLabelopenbtsetting.Location.Y - 20);
                this.labelPairAtheris.Text = ResourceStr.protypepaired;
                this.labelPairAtheris.Location = new Point(labelPairAtheris.Location.X, labelPairAtheris.Location.Y - 20);
            }
            else if (Common.updateInfo.GetDockPID() == "0F2C")
            {
                // In this branch the plain label takes the place of the rich text box, so the rich
                // text box's text is set but stays hidden.
                this.rtbenterpairingmode.Visible = false;
                this.labelenterpairingmode.Visible = true;
                this.labelswitchtobt.Text = ResourceStr.poweronARGBController;
                this.labelswitchtobt.Location = new Point(this.labelswitchtobt.Location.X, this.labelswitchtobt.Location.Y - 10);
                this.rtbenterpairingmode.Text = ResourceStr.enterARGBControllerpairingmode;
                this.rtbenterpairingmode.Location = new Point(this.rtbenterpairingmode.Location.X, rtbenterpairingmode.Location.Y - 10);
                this.labelenterpairingmode.Text = ResourceStr.enterARGBControllerpairingmode;
                this.labelenterpairingmode.Location = new Point(this.labelenterpairingmode.Location.X, labelenterpairingmode.Location.Y - 10);
                this.rtbselectdevice.Visible = true;
                this.rtbselectdevice.ForeColor = Color.White;
                // The device name is placed into the instruction through a format string and 30
                // spaces are appended; the name is then found again by IndexOf so that only it can
                // be bolded.
                this.rtbselectdevice.Text = string.Format(ResourceStr.openbtsettingandselectdevice, ResourceStr.glitterwirelessblename) + "                              ";
                this.rtbselectdevice.SelectionStart = this.rtbselectdevice.Text.IndexOf(ResourceStr.glitterwirelessblename);
                this.rtbselectdevice.SelectionLength = ResourceStr.glitterwirelessblename.Length;
                // SelectionFont applies only to the current selection, so only the device name
                // turns bold. SelectAll then selects the whole text without changing any fonts.
                this.rtbselectdevice.SelectionFont = new Font(rtbselectdevice.Font, FontStyle.Bold);
                this.rtbselectdevice.SelectAll();
                // The rich text box takes the link's designer position (280, 395), and the link is
                // moved 20 px lower to Y 415.
                this.rtbselectdevice.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y);
                this.linkLabelopenbtsetting.Text = ResourceStr.btsettinganddevices;
                int index = this.linkLabelopenbtsetting.Text.IndexOf(ResourceStr.btsettinganddevicesstr);
                this.linkLabelopenbtsetting.LinkArea = new LinkArea(index, ResourceStr.btsettinganddevicesstr.Length);
                this.linkLabelopenbtsetting.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y + 20);
                this.labelPairAtheris.Text = ResourceStr.glitterwirelesspaired;
                this.labelPairAtheris.Location = new Point(labelPairAtheris.Location.X, labelPairAtheris.Location.Y - 20);
                this.BackgroundImage = Properties.Resources.connectchromaARGBWireless;
            }
            else if (Common.updateInfo.GetDockPID() == "009C")
            {
                this.BackgroundImage = Properties.Resources.conndav2xhypermouse;
                this.labelswitchtobt.Text = ResourceStr.switchslideretobt;
                this.rtbenterpairingmode.Visible = true;
                this.rtbenterpairingmode.ForeColor = Color.White;
                this.rtbenterpairingmode.Text = string.Format(ResourceStr.enterpairingmousemode, ResourceStr.twosidebuttons, ResourceStr.twoDPIbuttons);
                // Two separate ranges are bolded in turn; each SelectionStart and SelectionLength
                // pair picks a range before SelectionFont is set for it.
                this.rtbenterpairingmode.SelectionStart = this.rtbenterpairingmode.Text.IndexOf(ResourceStr.twosidebuttons);
                this.rtbenterpairingmode.SelectionLength = ResourceStr.twosidebuttons.Length;
                this.rtbenterpairingmode.SelectionFont = new Font(rtbenterpairingmode.Font, FontStyle.Bold);
                this.rtbenterpairingmode.SelectionStart = this.rtbenterpairingmode.Text.IndexOf(ResourceStr.twoDPIbuttons);
                this.rtbenterpairingmode.SelectionLength = ResourceStr.twoDPIbuttons.Length;
                this.rtbenterpairingmode.SelectionFont = new Font(rtbenterpairingmode.Font, FontStyle.Bold);
                this.rtbselectdevice.Visible = true;
                this.rtbselectdevice.ForeColor = Color.White;
                // Same layout as the previous branch, except that the bolded device name is a
                // literal string instead of a resource.
                this.rtbselectdevice.Text = string.Format(ResourceStr.openbtsettingandselectdevice, "DA V2 X") + "                              ";
                this.rtbselectdevice.SelectionStart = this.rtbselectdevice.Text.IndexOf("DA V2 X");
                this.rtbselectdevice.SelectionLength = "DA V2 X".Length;
                this.rtbselectdevice.SelectionFont = new Font(rtbselectdevice.Font, FontStyle.Bold);
                this.rtbselectdevice.SelectAll();
                this.rtbselectdevice.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y);
                this.linkLabelopenbtsetting.Text = ResourceStr.btsettinganddevices;
                int index = this.linkLabelopenbtsetting.Text.IndexOf(ResourceStr.btsettinganddevicesstr);
                this.linkLabelopenbtsetting.LinkArea = new LinkArea(index, ResourceStr.btsettinganddevicesstr.Length);
                this.linkLabelopenbtsetting.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y + 20);
                this.labelPairAtheris.Text = ResourceStr.pairedmouse;
            }
            else if (Common.updateInfo.GetDockPID() == "0F36")
            {
                this.BackgroundImage = Properties.Resources.connchromapillow;
                // The only branch that relabels the left button; buttonCancel_Click tests the
                // mouse PID against the same value to pick its next page.
                this.buttonCancel.Text = ResourceStr.cancel;
                this.labelswitchtobt.Text = ResourceStr.connectpower;
                this.rtbenterpairingmode.Text = ResourceStr.poweroffandpoweron;
                // Both positions are captured before any control moves. With designer values,
                // pairLocation becomes (280, 375) and selectLocation becomes (280, 533).
                Point pairLocation = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y - 20);
                Point selectLocation = new Point(labelPairAtheris.Location.X, labelPairAtheris.Location.Y);
                this.labelPairAtheris.Text = ResourceStr.enterheadcushionpairmode;
                // Labels and controls swap places here: the pairing label goes near the link's old
                // spot, and the rich text box takes the pairing label's spot.
                this.labelPairAtheris.Location = pairLocation;
                this.rtbselectdevice.Visible = true;
                // Enlarged to 383 by 75 because this branch uses a different instruction resource
                // with no formatted name; the bolded name is looked up as a literal.
                this.rtbselectdevice.Size = new Size(383, 75);
                this.rtbselectdevice.ForeColor = Color.White;
                this.rtbselectdevice.Text = ResourceStr.openbtsettingandselectdevice1;
                this.rtbselectdevice.SelectionStart = this.rtbselectdevice.Text.IndexOf("Ixtelin Head Cushion Chroma");
                this.rtbselectdevice.SelectionLength = "Ixtelin Head Cushion Chroma".Length;
                this.rtbselectdevice.SelectionFont = new Font(rtbselectdevice.Font, FontStyle.Bold);
                this.rtbselectdevice.SelectAll();
                this.rtbselectdevice.Location = selectLocation;
                this.linkLabelopenbtsetting.Text = ResourceStr.btsettinganddevices;
                int index = this.linkLabelopenbtsetting.Text.IndexOf(ResourceStr.btsettinganddevicesstr);
                this.linkLabelopenbtsetting.LinkArea = new LinkArea(index, ResourceStr.btsettinganddevicesstr.Length);
                // The link is placed 45 px under the rich text box, at (280, 578) with designer
                // values.
                this.linkLabelopenbtsetting.Location = new Point(selectLocation.X, selectLocation.Y + 45);
            }
            else if (Common.updateInfo.GetDockPID() == "00B4")
            {
                this.BackgroundImage = Properties.Resources.connNagaV2Hyperspeedmouse;
                this.labelswitchtobt.Text = ResourceStr.switchslideretobt;
                this.rtbenterpairingmode.Visible = true;
                this.rtbenterpairingmode.ForeColor = Color.White;
                // Same layout as the 009C branch, with different button resources as the two
                // format arguments and as the bolded ranges.
                this.rtbenterpairingmode.Text = string.Format(ResourceStr.enterpairingmousemode, ResourceStr.button12, ResourceStr.twoDPIbuttons1);
                this.rtbenterpairingmode.SelectionStart = this.rtbenterpairingmode.Text.IndexOf(ResourceStr.button12);
                this.rtbenterpairingmode.SelectionLength = ResourceStr.button12.Length;
                this.rtbenterpairingmode.SelectionFont = new Font(rtbenterpairingmode.Font, FontStyle.Bold);
                this.rtbenterpairingmode.SelectionStart = this.rtbenterpairingmode.Text.IndexOf(ResourceStr.twoDPIbuttons1);
                this.rtbenterpairingmode.SelectionLength = ResourceStr.twoDPIbuttons1.Length;
                this.rtbenterpairingmode.SelectionFont = new Font(rtbenterpairingmode.Font, FontStyle.Bold);
                this.rtbselectdevice.Visible = true;
                this.rtbselectdevice.ForeColor = Color.White;
                this.rtbselectdevice.Text = string.Format(ResourceStr.openbtsettingandselectdevice, "Naga V2 HS") + "                              ";
                this.rtbselectdevice.SelectionStart = this.rtbselectdevice.Text.IndexOf("Naga V2 HS");
                this.rtbselectdevice.SelectionLength = "Naga V2 HS".Length;
                this.rtbselectdevice.SelectionFont = new Font(rtbselectdevice.Font, FontStyle.Bold);
                this.rtbselectdevice.SelectAll();
                this.rtbselectdevice.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y);
                this.linkLabelopenbtsetting.Text = ResourceStr.btsettinganddevices;
                int index = this.linkLabelopenbtsetting.Text.IndexOf(ResourceStr.btsettinganddevicesstr);
                this.linkLabelopenbtsetting.LinkArea = new LinkArea(index, ResourceStr.btsettinganddevicesstr.Length);
                this.linkLabelopenbtsetting.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y + 20);
                this.labelPairAtheris.Text = ResourceStr.pairedmouse;
            }
            else if (Common.updateInfo.GetDockPID() == "00B9")
            {
                this.BackgroundImage = Properties.Resources.connbasiliskxmouse;
                this.labelswitchtobt.Text = ResourceStr.switchslideretobt;
                this.rtbenterpairingmode.Visible = true;
                this.rtbenterpairingmode.ForeColor = Color.White;
                // The second format argument and bolded range is a literal string here, not a
                // resource.
                this.rtbenterpairingmode.Text = string.Format(ResourceStr.enterpairingmousemode, ResourceStr.twosidebuttons, "DPI Button");
                this.rtbenterpairingmode.SelectionStart = this.rtbenterpairingmode.Text.IndexOf(ResourceStr.twosidebuttons);
                this.rtbenterpairingmode.SelectionLength = ResourceStr.twosidebuttons.Length;
                this.rtbenterpairingmode.SelectionFont = new Font(rtbenterpairingmode.Font, FontStyle.Bold);
                this.rtbenterpairingmode.SelectionStart = this.rtbenterpairingmode.Text.IndexOf("DPI Button");
                this.rtbenterpairingmode.SelectionLength = "DPI Button".Length;
                this.rtbenterpairingmode.SelectionFont = new Font(rtbenterpairingmode.Font, FontStyle.Bold);
                this.rtbselectdevice.Visible = true;
                this.rtbselectdevice.ForeColor = Color.White;
                this.rtbselectdevice.Text = string.Format(ResourceStr.openbtsettingandselectdevice, "BSK V3 X HS") + "                              ";
                this.rtbselectdevice.SelectionStart = this.rtbselectdevice.Text.IndexOf("BSK V3 X HS");
                this.rtbselectdevice.SelectionLength = "BSK V3 X HS".Length;
                this.rtbselectdevice.SelectionFont = new Font(rtbselectdevice.Font, FontStyle.Bold);
                this.rtbselectdevice.SelectAll();
                this.rtbselectdevice.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y);
                this.linkLabelopenbtsetting.Text = ResourceStr.btsettinganddevices;
                int index = this.linkLabelopenbtsetting.Text.IndexOf(ResourceStr.btsettinganddevicesstr);
                this.linkLabelopenbtsetting.LinkArea = new LinkArea(index, ResourceStr.btsettinganddevicesstr.Length);
                this.linkLabelopenbtsetting.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y + 20);
                this.labelPairAtheris.Text = ResourceStr.pairedmouse;
            }
            else if (Common.updateInfo.GetDockPID() == "009A")
            {
                this.BackgroundImage = Properties.Resources.connProClickMmouse;
                this.labelswitchtobt.Text = ResourceStr.switchslideretobt;
                // The plain label is shown instead of the rich text box, and the link ends 30 px
                // lower than its designer Y, at 425.
                this.rtbenterpairingmode.Visible = false;
                this.labelenterpairingmode.Visible = true;
                this.labelenterpairingmode.ForeColor = Color.White;
                this.labelenterpairingmode.Text = ResourceStr.enteralmapairingmode;
                this.rtbselectdevice.Visible = true;
                this.rtbselectdevice.ForeColor = Color.White;
                this.rtbselectdevice.Text = string.Format(ResourceStr.openbtsettingandselectdevice, "ProClickM") + "                              ";
                this.rtbselectdevice.SelectionStart = this.rtbselectdevice.Text.IndexOf("ProClickM");
                this.rtbselectdevice.SelectionLength = "ProClickM".Length;
                this.rtbselectdevice.SelectionFont = new Font(rtbselectdevice.Font, FontStyle.Bold);
                this.rtbselectdevice.SelectAll();
                this.rtbselectdevice.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y);
                this.linkLabelopenbtsetting.Text = ResourceStr.btsettinganddevices;
                int index = this.linkLabelopenbtsetting.Text.IndexOf(ResourceStr.btsettinganddevicesstr);
                this.linkLabelopenbtsetting.LinkArea = new LinkArea(index, ResourceStr.btsettinganddevicesstr.Length);
                this.linkLabelopenbtsetting.Location = new Point(linkLabelopenbtsetting.Location.X, linkLabelopenbtsetting.Location.Y + 30);
                this.labelPairAtheris.Text = ResourceStr.pairedmouse;
            }
            else
            {
                this.labelswitchtobt.Text = ResourceStr.switchmousetobt;
                this.rtbenterpairingmode.Text = ResourceStr.enterpairingmode;
                this.linkLabelopenbtsetting.Text = ResourceStr.openbtsetting;
                // The index is taken from the resource itself, which is exactly the text just
                // assigned to the link, so it matches the position in the link.
                int index = ResourceStr.openbtsetting.IndexOf(ResourceStr.btsettingstr);
                this.linkLabelopenbtsetting.LinkArea = new LinkArea(index, ResourceStr.btsettingstr.Length);
                // The nested checks only choose the picture and the pairing text. Any other PID
                // keeps the designer background and the designer text of labelPairAtheris.
                if (Common.updateInfo.GetDockPID() == "0083")
                {
                    this.BackgroundImage = Properties.Resources.connbasiliskxmouse;
                    this.labelPairAtheris.Text = ResourceStr.pairbasiliskx;
                }
                else if (Common.updateInfo.GetDockPID() == "0062")
                {
                    this.BackgroundImage = Properties.Resources.connatherismouse;
                    // pairatheris is a format string that takes a device name and a second string.
                    this.labelPairAtheris.Text = string.Format(ResourceStr.pairatheris, "Ixtelin Atheris", "5");
                }
                else if (Common.updateInfo.GetDockPID() == "0094")
                {
                    this.BackgroundImage = Properties.Resources.connorochiv2mouse;
                    this.labelPairAtheris.Text = string.Format(ResourceStr.pairatheris, "Orochi V2", "2");
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Tests the mouse PID, not the dock PID that Load uses to pick its layout.
            if (Common.updateInfo.GetMousePID() == "0F36")
            {
                Common.NextPage = PageIndex.Close;
            }
            else
            {
                // For every other device, skipping moves on to the summary page.
                Common.NextPage = PageIndex.FormSummary;
            }
            
            // The page choice lives only in Common.NextPage, which whatever runs next reads after
            // this form closes.
            this.Close();
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Shows the pressed picture before the form closes.
            this.buttonNext.BackgroundImage = Properties.Resources.button_update_click;
            // Common.reconnect picks between the two next pages; this form only reads the flag.
            if (Common.reconnect)
            {
                Common.NextPage = PageIndex.MouseUpdate;
            }
            else
            {
                Common.NextPage = PageIndex.AddDfuMS;
            }

            this.Close();
        }

        /// <summary>
        /// Hover pictures for both buttons; the Enter and Leave handlers reuse the same pictures
        /// for keyboard focus.
        /// </summary>
        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
            this.buttonCancel.BackgroundImage = Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
            this.buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
        }

        private void buttonUpdate_MouseEnter(object sender, EventArgs e)
        {
            this.buttonNext.BackgroundImage = Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_MouseLeave(object sender, EventArgs e)
        {
            this.buttonNext.BackgroundImage = Properties.Resources.button_update_normal;
        }

        private void ConectAtherisMS_MouseDown(object sender, MouseEventArgs e)
        {
            // Logs each press, then records the grab point used by the drag logic in MouseMove.
            Trace.WriteLine(string.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            lastPoint = new Point(e.X, e.Y);
        }

        /// <summary>
        /// Drags the borderless form. The form moves with the cursor, so the grab point stays under
        /// it and each move adds only the new offset. For example, a press at (10, 10) followed by
        /// a move to (15, 12) adds 5 to Left and 2 to Top.
        /// </summary>
        private void ConectAtherisMS_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Left += e.X - lastPoint.X;
                this.Top += e.Y - lastPoint.Y;
            }
        }

        /// <summary>
        /// Does nothing when CapsLock is off. Otherwise it injects a key press and release, which
        /// toggles CapsLock off. The worker calls it only for dock PID 0249 once a matching device
        /// is found.
        /// </summary>
        void TurnOffCAPSLOCK()
        {
            if ((Control.IsKeyLocked(Keys.CapsLock)))
            {
                keybd_event(vk_caps, 0x45, KEYEVENTF_EXTENDEDKEY, UIntPtr.Zero);
                keybd_event(vk_caps, 0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, UIntPtr.Zero);
            }
        }
        /// <summary>
        /// Polls every 100 ms for a GATT service matching Common.razerserviceguid whose id contains
        /// the mouse PID, and only stops once notifications are on and the start command was
        /// written, or once the page is closed. With no match it loops until then, and because the
        /// handler is async void the worker reports completion at the first await.
        /// </summary>
        async private void backgroundWorkerCheckMSconn_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs until the form is disposed, or until a pass ends with a connected device.
            while (!IsDisposed)
            {
                // Reset on every pass, so other code reading Common.mouseconn sees false while the
                // scan is in progress.
                Common.mouseconn = false;
                string deviceid = "";
                // Lists every device that exposes the GATT service with UUID
                // Common.razerserviceguid; the list is rebuilt on each pass.
                var devices = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.GetDeviceSelectorFromUuid(Common.razerserviceguid));
                if (devices.Count > 0)
                {
                    for (int i = 0; i < devices.Count; i++)
                    {
                        deviceid = devices[i].Id;
                        // The id is upper-cased before the search, so the PID from GetMousePID is
                        // found only if it is also given in upper case.
                        if (devices[i].Id.ToUpper().Contains(Common.updateInfo.GetMousePID()))
                        {
                            if (Common.updateInfo.GetDockPID() == "0249")
                            {
                                this.TurnOffCAPSLOCK();
                            }
                            // Finds "PID" in the upper-cased id, then the first '#' after it, and
                            // steps back 12 characters.
                            int index = devices[i].Id.IndexOf('#', devices[i].Id.ToUpper().IndexOf("PID")) - 12;
                            // Those 12 characters are read as one hex number and 1 is added before
                            // SetDFUMac stores it. For example, "0000000000FF" gives 255, and 256
                            // is stored.
                            Common.SetDFUMac((Convert.ToUInt64(devices[i].Id.Substring(index, 12), 16) + 1));
                            // Releases any service kept in Common from an earlier pass or page
                            // before it is replaced.
                            if (Common.Service != null)
                                Common.Service.Dispose();
                            Common.Service = await Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.FromIdAsync(devices[i].Id);
                            if (Common.Service != null)
                            {
                                try
                                {
                                    // Takes the first characteristic with each UUID. If none is
                                    // found, the value already held in Common is kept.
                                    var charwr = Common.Service.GetCharacteristics(Common.razerwrCharacteristicguid);
                                    if (charwr.Count > 0)
                                    {
                                        Common.wrCharacteristic = charwr[0];
                                    }
                                    var charrd = Common.Service.GetCharacteristics(Common.razerrdCharacteristicguid);
                                    if (charrd.Count > 0)
                                    {
                                        Common.rdCharacteristic = charrd[0];
                                    }
                                    // The descriptor is first written as None, then, after a
                                    // blocking one-second pause, as Notify. Only the result of the
                                    // Notify write decides success. A null or failing
                                    // characteristic throws, and that is handled by the catch
                                    // below.
                                    var compresult = await Common.rdCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(Windows.Devices.Bluetooth.GenericAttributeProfile.GattClientCharacteristicConfigurationDescriptorValue.None);

                                    Thread.Sleep(1000);
                                    compresult = await Common.rdCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(Windows.Devices.Bluetooth.GenericAttributeProfile.GattClientCharacteristicConfigurationDescriptorValue.Notify);
                                    if (compresult == Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus.Success)
                                    {
                                        // On success the fixed 8-byte frame is written with
                                        // response and awaited, so Next is enabled only after the
                                        // device has acknowledged the write.
                                        DataWriter writer = new DataWriter();
                                        byte[] frame = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x81, 0x00, 0x00 };

                                        writer.WriteBytes(frame);
                                        await Common.wrCharacteristic.WriteValueAsync(writer.DetachBuffer(), Windows.Devices.Bluetooth.GenericAttributeProfile.GattWriteOption.WriteWithResponse);
                                        // This code may resume off the UI thread after the awaits,
                                        // so EnableMyButton marshals the change to the button.
                                        this.EnableMyButton(this.buttonNext, true, Properties.Resources.button_update_normal);
                                        Common.mouseconn = true;
                                        // Leaves only the device loop; the check after the loop
                                        // ends the outer polling loop.
                                        break;

                                    }
                                    else
                                    {
                                        // When Notify fails, the service and both characteristics
                                        // are released and cleared, so later devices or passes
                                        // start from an empty state.
                                        Common.Service.Dispose();
                                        Common.Service = null;
                                        Common.wrCharacteristic = null;
                                        Common.rdCharacteristic = null;
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any exception during setup is handled the same way. Nothing
                                    // is reported, and the scan goes on with the next device or
                                    // pass.
                                    if (Common.Service != null)
                                    {
                                        Common.Service.Dispose();
                                        Common.Service = null;
                                    }
                                    Common.wrCharacteristic = null;
                                    Common.rdCharacteristic = null;
                                }
                            }
                        }
                    }

                    if (Common.mouseconn)
                    {
                        break;
                    }
                }
                else
                {
                    Common.mouseconn = false;
                }
                devices = null;
                // Blocks the worker thread for 100 ms between scans.
                System.Threading.Thread.Sleep(100);
            }
        }

        private void linkLabelopenbtsetting_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the Windows Bluetooth control panel applet.
            btpair = Process.Start("bthprops.cpl");
        }

        private void ConectAtherisMS_FormClosed(object sender, FormClosedEventArgs e)
        {
           
        }

        private void ConectAtherisMS_Shown(object sender, EventArgs e)
        {
            // Close becomes the default next page; Next and Skip/Cancel overwrite it just before
            // closing.
            Common.NextPage = PageIndex.Close;
            // Shrinks the auto-sized header by 1 point at a time until it fits within the form
            // width minus 48, which leaves 24 px on each side. With the designer width of 720, it
            // must fit within 672 px.
            while (this.labelHeader.Width > this.Width - 48)
            {
                this.labelHeader.Font = new Font(this.labelHeader.Font.FontFamily, this.labelHeader.Font.Size - 1);
            }
            // Next keeps its right edge 40 px from the form's right edge and sits
            // Common.hspacebtnbottom above the bottom. With a 720 x 740 form and a 90 x 27 button,
            // X is 590 and Y is 713 minus that spacing.
            this.buttonNext.Location = new Point(
                this.Size.Width - this.buttonNext.Width - 40, this.Size.Height - this.buttonNext.Height - Common.hspacebtnbottom);
            // Cancel goes left of Next, with a gap of Common.wspacebutton, on the same row: X =
            // 590 − wspacebutton − 90.
            this.buttonCancel.Location = new Point(
                this.buttonNext.Location.X - Common.wspacebutton - this.buttonCancel.Width, this.buttonNext.Location.Y);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The base class handles the key first, and its result is returned unchanged, so keys
            // behave as usual.
            bool result = base.ProcessCmdKey(ref msg, keyData);

            // Focus rectangles are hidden by the designer and turned on for the rest of the form's
            // life after the first plain Tab. Shift+Tab arrives as Tab combined with Shift, so it
            // does not match.
            if (keyData == Keys.Tab)
            {
                this.linkLabelopenbtsetting.ShowFocusRect = true;
                this.buttonCancel.ShowFocusRect = true;
                this.buttonNext.ShowFocusRect = true;
            }


            return result;
        }

        private void buttonCancel_MouseDown(object sender, MouseEventArgs e)
        {
            // Forwards the press so the form can also be dragged from a button. lastPoint is then
            // relative to the button, which matches the button's own MouseMove wiring.
            ConectAtherisMS_MouseDown(sender, e);
            this.buttonCancel.BackgroundImage = Properties.Resources.button_cancel_clicked;
        }

        private void buttonNext_MouseDown(object sender, MouseEventArgs e)
        {
            ConectAtherisMS_MouseDown(sender, e);
            // Pressed picture on mouse down; the Click handler sets the same picture again.
            this.buttonNext.BackgroundImage = Properties.Resources.button_update_click;
        }

        /// <summary>
        /// Keyboard focus on Cancel uses the hover picture, so focus is visible without the mouse.
        /// </summary>
        private void buttonCancel_Enter(object sender, EventArgs e)
        {
            this.buttonCancel.BackgroundImage = Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_Leave(object sender, EventArgs e)
        {
            this.buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
        }

        /// <summary>
        /// Keyboard focus on Next uses the hover picture, and losing focus restores the normal one.
        /// </summary>
        private void buttonNext_Enter(object sender, EventArgs e)
        {
            this.buttonNext.BackgroundImage = Properties.Resources.button_update_hover;
        }

        private void buttonNext_Leave(object sender, EventArgs e)
        {
            this.buttonNext.BackgroundImage = Properties.Resources.button_update_normal;
        }
    }
}
