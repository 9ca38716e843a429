/*
 * Runs the first page of a Bluetooth firmware-update wizard. The constructor stores whether the OS
 * is supported and the Bluetooth state, and Load picks the product title, background and guide
 * text from the dock PID. Load then shows one of four states: unsupported OS, no adapter,
 * Bluetooth off, or ready. While Bluetooth is off, the link opens the Bluetooth control panel, and
 * a background worker re-reads the state through the shared device when the panel closes. Next
 * stops services in the background, sets Common.NextPage and closes the form; Cancel exits the
 * application.
 */
using CustomerFirmwareUpdater;
using LocalizeT;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace BLECustomerFWUNew
{
    public class FormWelcome : Form
    {
        /// <summary>
        /// Cursor position at the last MouseDown, in the clicked control's client coordinates;
        /// MouseMove adds the offset from it to the form position to drag the borderless window.
        /// </summary>
        private System.Drawing.Point lastPoint;

        /// <summary>
        /// Static and shared by every instance; assigned only when the OS is supported, so
        /// otherwise it keeps whatever an earlier instance stored. Used by the Bluetooth recheck
        /// and by the service-stopping worker.
        /// </summary>
        public static DeviceInterface device;

        /// <summary>
        /// Handle of the control-panel process started from the link; the check worker polls it and
        /// the completion handler disposes it and clears it.
        /// </summary>
        private Process btpair;

        /// <summary>
        /// Decides between the unsupported-OS message and the Bluetooth checks in Load.
        /// </summary>
        private bool ossupport;

        /// <summary>
        /// Refreshed by reference in the recheck loop, together with bton and supportble.
        /// </summary>
        private bool havebt;

        private bool bton;

        private bool supportble = false;

        private System.ComponentModel.IContainer components = null;

        private UILinkLabel linkLabelNote1;

        private Label labelNote4;

        private Label labelNote3;

        private Label labelNote2;

        private Label labelPleaseNote;

        private Label labelWelcomeMSG1;

        private Label labelHeader;

        private CustomerFirmwareUpdater.MyButton buttonNext;

        private CustomerFirmwareUpdater.MyButton buttonCancel;

        private BackgroundWorker backgroundWorkerCheckBT;

        private BackgroundWorker backgroundWorkerCloseIxtelinApps;


        /// <summary>
        /// The Bluetooth flags and the static device are copied only for a supported OS; otherwise
        /// the flags stay false and Load takes the unsupported path before reading them.
        /// </summary>
        public FormWelcome(DeviceInterface device, bool ossupport, bool havebt, bool bton, bool supportble)
        {
            this.ossupport = ossupport;
            if (ossupport)
            {
                this.havebt = havebt;
                this.bton = bton;
                this.supportble = supportble;
                FormWelcome.device = device;
            }
            this.InitializeComponent();
        }

        private void FormWelcome_Load(object sender, EventArgs e)
        {
            // Style flags are set at Load, after InitializeComponent, so painting the stretched
            // background image and the transparent labels goes through double buffering.
            this.DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            // Paired with Common.RestoreSleep in the Cancel handler.
            Common.PreventSleep(true);
            // In dummy mode the background is blanked and "(DUMMY)" is appended to the product
            // name. The dock-PID switch below runs afterwards and can still replace the blank
            // background. Title is a format string whose {0} takes the upper-cased name;
            // upper-casing Title leaves the braces and digits intact.
            if (Common.fordummy)
            {
                this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.blank;
                labelHeader.Text = string.Format(BLECustomerFWUNew.Resx.ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper() + "(DUMMY)");

            }
            else
            {
                labelHeader.Text = string.Format(BLECustomerFWUNew.Resx.ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            }
            // The window caption mirrors the header even though the form has no border.
            this.Text = labelHeader.Text;
            labelWelcomeMSG1.ForeColor = Color.White;

            labelHeader.ForeColor = Common.greendarktheme;
            labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessageformouse;
            buttonCancel.Text = BLECustomerFWUNew.Resx.ResourceStr.cancel;
            buttonNext.Text = BLECustomerFWUNew.Resx.ResourceStr.next;
            buttonCancel.ForeColor = Common.btnfontcolor;
            buttonNext.ForeColor = Common.btnfontcolor;
            // Sets the background image by dock PID, and for some PIDs also switches the guide
            // text to the device wording. An unlisted PID keeps the designer background and the
            // mouse guide text. "00B9" changes only the text, so it keeps the designer image.
            switch(Common.updateInfo.GetDockPID())
            {
                case "0249":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.protype;             
                    break;

                case "0062":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.atheris;
                    break;

                case "0083":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.shrinkbasiliskxhyperspeed;
                    break;

                case "0094":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.shrinkorochiV2;
                    break;
                case "0F2C":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.galdania_chromaARGBWireless;
                    break;
                case "009C":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.dav2xhyper;
                    labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessagefordevice;
                    break;
                case "0F36":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.galdania_chromapillow;
                    labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessagefordevice;
                    break;
                case "00B4":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.NagaV2Hyperspeed;
                    labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessagefordevice;
                    break;
                case "00B9":
                    labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessagefordevice;
                    break;
                case "009A":
                    this.BackgroundImage = BLECustomerFWUNew.Properties.Resources.ProClickMini;
                    labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessagefordevice;
                    break;
            }

            // For this PID all six text lines move down 22 px. This runs once per Load, so the
            // offset does not accumulate.
            if (Common.updateInfo.GetDockPID() == "0062")
            {
                labelWelcomeMSG1.Location = new System.Drawing.Point(labelWelcomeMSG1.Location.X, labelWelcomeMSG1.Location.Y + 22);
                labelNote2.Location = new System.Drawing.Point(labelNote2.Location.X, labelNote2.Location.Y + 22);
                labelNote3.Location = new System.Drawing.Point(labelNote3.Location.X, labelNote3.Location.Y + 22);
                labelNote4.Location = new System.Drawing.Point(labelNote4.Location.X, labelNote4.Location.Y + 22);
                labelPleaseNote.Location = new System.Drawing.Point(labelPleaseNote.Location.X, labelPleaseNote.Location.Y + 22);
                linkLabelNote1.Location = new System.Drawing.Point(linkLabelNote1.Location.X, linkLabelNote1.Location.Y + 22);
            }
            // Unsupported OS: the warning text depends on the PID group, Next is disabled, the
            // remaining notes and the link are hidden, and the Bluetooth checks are skipped.
            if (!this.ossupport)
            {
                switch(Common.updateInfo.GetDockPID())
                {
                    case "009C":
                    case "00B4":
                    case "00B9":
                    case "009A":
                        labelPleaseNote.Text = BLECustomerFWUNew.Resx.ResourceStr.win8later1;
                    break;

                    default:
                        labelPleaseNote.Text = BLECustomerFWUNew.Resx.ResourceStr.win8later;
                    break;
                }
                labelPleaseNote.ForeColor = Color.Red;
                buttonNext.Enabled = false;
                buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_disabled;
                this.linkLabelNote1.Visible = false;
                this.labelNote2.Visible = false;
                this.labelNote3.Visible = false;
                this.labelNote4.Visible = false;
                return;
            }
            else
            {
                // Order matters: a missing adapter is reported before a switched-off one, and the
                // ready state is reached only when both checks pass.
                if (!this.havebt)
                {
                    HaveNoBt();
                    return;
                }
                if (!this.bton)
                {
                    NotBTOn();
                    return;
                }
                BTWasReady();
                return;
            }
        }

        /// <summary>
        /// No adapter: an empty LinkArea leaves the link text without a clickable span, so it
        /// cannot start the control panel. Next is disabled and the lower notes are hidden.
        /// </summary>
        private void HaveNoBt()
        {
            labelPleaseNote.Text = BLECustomerFWUNew.Resx.ResourceStr.noBT;
            labelPleaseNote.ForeColor = Color.Red;
            linkLabelNote1.LinkArea = new LinkArea(0, 0);
            linkLabelNote1.Text = BLECustomerFWUNew.Resx.ResourceStr.UsePCwithBTv4;
            linkLabelNote1.ForeColor = Color.White;
            buttonNext.Enabled = false;
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_disabled;
            labelNote2.Visible = false;
            labelNote3.Visible = false;
            labelNote4.Visible = false;
        }

        /// <summary>
        /// Bluetooth off: Next is disabled and the link line names where to switch Bluetooth on.
        /// Only the settings phrase inside that message is clickable.
        /// </summary>
        private void NotBTOn()
        {
            buttonNext.Enabled = false;
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_disabled;
            // For this PID group the red warning line is hidden and the link line alone carries
            // the message. The recheck handler makes the warning visible again before it redraws.
            if (Common.updateInfo.GetDockPID() == "009C" || Common.updateInfo.GetDockPID() == "00B4" || Common.updateInfo.GetDockPID() == "00B9" || Common.updateInfo.GetDockPID() == "009A")
            {
                this.linkLabelNote1.Text = BLECustomerFWUNew.Resx.ResourceStr.enableBTconnectivity;
                // The clickable span is found by searching the full message for the phrase. For
                // example, a phrase starting at index 20 and 16 characters long gives LinkArea(20,
                // 16), which underlines only those characters.
                int index = BLECustomerFWUNew.Resx.ResourceStr.enableBTconnectivity.IndexOf(BLECustomerFWUNew.Resx.ResourceStr.windowsettingstr);
                this.linkLabelNote1.LinkArea = new LinkArea(index, BLECustomerFWUNew.Resx.ResourceStr.windowsettingstr.Length);
                this.linkLabelNote1.ForeColor = Color.White;
                this.labelPleaseNote.Visible = false;
            }
            else if(Common.updateInfo.GetDockPID() == "0F36")
            {
                this.labelPleaseNote.Text = BLECustomerFWUNew.Resx.ResourceStr.enableBT;
                this.labelPleaseNote.ForeColor = Color.Red;
                this.linkLabelNote1.Text = BLECustomerFWUNew.Resx.ResourceStr.enableBT2;
                int index = BLECustomerFWUNew.Resx.ResourceStr.enableBT2.IndexOf(BLECustomerFWUNew.Resx.ResourceStr.btsettinganddevicesstr);
                linkLabelNote1.LinkArea = new LinkArea(index, BLECustomerFWUNew.Resx.ResourceStr.btsettinganddevicesstr.Length);
                linkLabelNote1.ForeColor = Color.White;
            }
            else
            {
                this.labelPleaseNote.Text = BLECustomerFWUNew.Resx.ResourceStr.enableBT;
                this.labelPleaseNote.ForeColor = Color.Red;
                this.linkLabelNote1.Text = BLECustomerFWUNew.Resx.ResourceStr.enableBT1;
                int index = BLECustomerFWUNew.Resx.ResourceStr.enableBT1.IndexOf(BLECustomerFWUNew.Resx.ResourceStr.windowsettingstr);
                linkLabelNote1.LinkArea = new LinkArea(index, BLECustomerFWUNew.Resx.ResourceStr.windowsettingstr.Length);
                linkLabelNote1.ForeColor = Color.White;
            }
            labelNote2.Visible = false;
            labelNote3.Visible = false;
            labelNote4.Visible = false;
        }

        /// <summary>
        /// Ready state: Next is enabled and the note lines are filled by product. The mouse PID
        /// "0248" is checked first and returns, so it wins over any dock-PID branch.
        /// </summary>
        private void BTWasReady()
        {
            buttonNext.Enabled = true;
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_normal;
            labelPleaseNote.Text = BLECustomerFWUNew.Resx.ResourceStr.welcomenote;
            labelPleaseNote.ForeColor = Color.White;
            if (Common.updateInfo.GetMousePID() == "0248")
            {
                linkLabelNote1.Text = BLECustomerFWUNew.Resx.ResourceStr.shutdownrazerapps;
                linkLabelNote1.LinkArea = new LinkArea(0, 0);
                linkLabelNote1.ForeColor = Color.White;
                labelNote2.Text = BLECustomerFWUNew.Resx.ResourceStr.connectadapter;
                labelNote2.ForeColor = Color.White;
                labelNote3.Visible = false;
                labelNote4.Visible = false;
                labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessageforkb;
                return;
            }
            else if (Common.updateInfo.GetDockPID() == "0F2C")
            {
                linkLabelNote1.Text = BLECustomerFWUNew.Resx.ResourceStr.shutdownrazerapps;
                linkLabelNote1.LinkArea = new LinkArea(0, 0);
                linkLabelNote1.ForeColor = Color.White;
                labelNote2.Text = BLECustomerFWUNew.Resx.ResourceStr.connectadapter;
                labelNote2.ForeColor = Color.White;
                labelNote3.Visible = false;
                labelNote4.Visible = false;
                labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessagefordevice;
            }
            else if (Common.updateInfo.GetDockPID() == "009C" || Common.updateInfo.GetDockPID() == "00B4" || Common.updateInfo.GetDockPID() == "00B9" || Common.updateInfo.GetDockPID() == "009A")
            {
                // This group formats the message with an empty string, so its {0} placeholder adds
                // nothing. The default branch fills it with the product name.
                linkLabelNote1.Text = string.Format(BLECustomerFWUNew.Resx.ResourceStr.ConnectAnotherMouse,"");
                linkLabelNote1.LinkArea = new LinkArea(0, 0);
                linkLabelNote1.ForeColor = Color.White;
                labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessagefordevice;
                labelNote2.Text = string.Format(BLECustomerFWUNew.Resx.ResourceStr.ConnectAnotherMouse1, Common.updateInfo.GetProductName());
                labelNote2.ForeColor = Color.White;
                labelNote3.Text = BLECustomerFWUNew.Resx.ResourceStr.shutdownrazerapps;
                labelNote3.ForeColor = Color.White;
                labelNote4.Text = BLECustomerFWUNew.Resx.ResourceStr.connectadapter1;
                labelNote4.ForeColor = Color.White;
            }
            else if (Common.updateInfo.GetDockPID() == "0F36")
            {
                labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessagefordevice;
                linkLabelNote1.Text = BLECustomerFWUNew.Resx.ResourceStr.updateonedevice;
                linkLabelNote1.LinkArea = new LinkArea(0, 0);
                linkLabelNote1.ForeColor = Color.White;
                labelNote2.Text = BLECustomerFWUNew.Resx.ResourceStr.shutdownrazerapps1;
                labelNote2.ForeColor = Color.White;
                labelNote3.Text = BLECustomerFWUNew.Resx.ResourceStr.connectadapter1;
                labelNote3.ForeColor = Color.White;
                labelNote4.Visible = false;
            }
            else
            {
                linkLabelNote1.Text = string.Format(BLECustomerFWUNew.Resx.ResourceStr.ConnectAnotherMouse, Common.updateInfo.GetProductName());
                linkLabelNote1.LinkArea = new LinkArea(0, 0);
                linkLabelNote1.ForeColor = Color.White;
                labelWelcomeMSG1.Text = BLECustomerFWUNew.Resx.ResourceStr.guidemessageformouse;
                labelNote2.Text = string.Format(BLECustomerFWUNew.Resx.ResourceStr.ConnectAnotherMouse1, Common.updateInfo.GetProductName());
                labelNote2.ForeColor = Color.White;
                labelNote3.Text = BLECustomerFWUNew.Resx.ResourceStr.shutdownrazerapps;
                labelNote3.ForeColor = Color.White;
                labelNote4.Text = BLECustomerFWUNew.Resx.ResourceStr.connectadapter;
                labelNote4.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// btpair is assigned before the worker starts because DoWork reads it. The IsBusy guard
        /// stops a second click from starting the worker twice.
        /// </summary>
        private void linkLabelNote1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.btpair = Process.Start("bthprops.cpl");
            if (!this.backgroundWorkerCheckBT.IsBusy)
            {
                this.backgroundWorkerCheckBT.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs off the UI thread and loops until the control-panel process exits. It then waits
        /// another 2000 ms before the completion handler runs.
        /// </summary>
        private void backgroundWorkerCheckBT_DoWork(object sender, DoWorkEventArgs e)
        {
            do
            {
            }
            while (!this.btpair.HasExited);
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// Runs after the panel closes. It polls the device up to 10 times, 100 ms apart (about one
        /// second plus call time), and stops early once Bluetooth reports on. The flags are written
        /// in place through ref.
        /// </summary>
        private void backgroundWorkerCheckBT_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.btpair.Dispose();
            this.btpair = null;
            for (int i = 10; i > 0; i--)
            {
                device.haveBT(ref this.havebt, ref this.bton, ref this.supportble);
                Logger.getInstance().writeLog(DateTime.Now.ToLongTimeString() + "call havebt ,bton:" + this.bton.ToString(), Level.Information);
                if (this.bton)
                    break;
                Thread.Sleep(100);
            }
            if (this.bton)
            {
                // Bluetooth is on but the adapter lacks the needed support: only a message box is
                // shown and the page is left as it was.
                if (!this.supportble)
                {
                    MessageBox.Show(this, BLECustomerFWUNew.Resx.ResourceStr.UsePCwithBTv4);
                    return;
                }
                // The lines hidden by the earlier state are made visible again before the same
                // no-adapter/off/ready dispatch as Load redraws them.
                labelPleaseNote.Visible = true;
                this.linkLabelNote1.Visible = true;
                this.labelNote2.Visible = true;
                this.labelNote3.Visible = true;
                this.labelNote4.Visible = true;
                if (!havebt)
                {
                    HaveNoBt();
                    return;
                }
                if (!bton)
                {
                    NotBTOn();
                    return;
                }
                BTWasReady();
                return;
            }
            // Still off after all polls: only the text up to the first period of the enable
            // message is shown. For "A. B." the box shows "A".
            MessageBox.Show(this, BLECustomerFWUNew.Resx.ResourceStr.enableBT.Split('.')[0]);
        }

        /// <summary>
        /// Common.NextPage defaults to Close here; only the service worker's completion changes it,
        /// so closing the page any other way keeps that value.
        /// </summary>
        private void FormWelcome_Shown(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            // The header is AutoSize, so its width updates after each 1-point font reduction. On a
            // 720 px form the loop shrinks the font until the header is at most 672 px wide.
            while (labelHeader.Width > this.Width - 48)
            {
                labelHeader.Font = new Font(labelHeader.Font.FontFamily, labelHeader.Font.Size - 1);
            }
            // Next sits 40 px from the right edge and Common.hspacebtnbottom from the bottom, and
            // Cancel sits Common.wspacebutton to its left. With a 720 px width and a 90 px button,
            // Next lands at X = 590.
            this.buttonNext.Location = new System.Drawing.Point(this.Size.Width - this.buttonNext.Width - 40, this.Size.Height - this.buttonNext.Height - Common.hspacebtnbottom);
            this.buttonCancel.Location = new System.Drawing.Point(this.buttonNext.Location.X - Common.wspacebutton - this.buttonCancel.Width, this.buttonNext.Location.Y);
        }

        private void FormWelcome_MouseDown(object sender, MouseEventArgs e)
        {
            Trace.WriteLine(string.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            // Also called by the button MouseDown handlers, so a drag can start on a button.
            this.lastPoint = new System.Drawing.Point(e.X, e.Y);
        }

        private void FormWelcome_MouseMove(object sender, MouseEventArgs e)
        {
            // With the left button held, the form moves by the cursor's offset from lastPoint.
            // Because the window follows the cursor, the offset stays near zero between events.
            if (e.Button == MouseButtons.Left)
            {
                this.Left += e.X - this.lastPoint.X;
                this.Top += e.Y - this.lastPoint.Y;
            }
        }

        private void FormWelcome_FormClosed(object sender, FormClosedEventArgs e)
        {
            switch (e.CloseReason)
            {
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs off the UI thread: five services are stopped through the shared device, then
        /// Common.CloseAnne runs, so the form stays responsive meanwhile.
        /// </summary>
        private void backgroundWorkerCloseIxtelinApps_DoWork(object sender, DoWorkEventArgs e)
        {
            device.StopSvc("RzActionSvc");
            device.StopSvc("Ixtelin Chroma SDK Server");
            device.StopSvc("Ixtelin Chroma SDK Service");
            device.StopSvc("Ixtelin Game Manager Service");
            device.StopSvc("Ixtelin Synapse Service");
            Common.CloseAnne();
        }

        private void backgroundWorkerCloseIxtelinApps_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Chooses the next wizard page by dock PID. NextPage is set before Close so the value
            // is in place when the form closes.
            if (Common.updateInfo.GetDockPID() == "0F36")
            {
                Common.NextPage = PageIndex.ConectAtherisMS;
            }
            else
            {
                Common.NextPage = PageIndex.DongleUpdate;
            }
            this.Close();
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            // Next is disabled before the worker starts, and the IsBusy check also blocks a second
            // run.
            this.buttonNext.FlatAppearance.BorderSize = 0;
            this.buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_disabled;
            this.buttonNext.Enabled = false;
            if (!this.backgroundWorkerCloseIxtelinApps.IsBusy)
            {
                this.backgroundWorkerCloseIxtelinApps.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Next shows the hover image while the cursor is over it; MouseLeave returns it to the
        /// normal image.
        /// </summary>
        private void buttonNext_MouseEnter(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_hover;
        }

        private void buttonNext_MouseLeave(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_normal;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Undoes the sleep prevention turned on in Load before the application exits.
            buttonCancel.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_cancel_clicked;
            Common.RestoreSleep();
            Application.Exit();
        }

        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_cancel_normal;
        }

        /// <summary>
        /// Keyboard focus entering or leaving a button mirrors the mouse hover images.
        /// </summary>
        private void buttonCancel_Enter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_Leave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_cancel_normal;
        }

        private void buttonNext_Enter(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_hover;
        }

        private void buttonNext_Leave(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_normal;
        }

        private void buttonCancel_ChangeUICues(object sender, UICuesEventArgs e)
        {
        }

        /// <summary>
        /// Focus rectangles, off in the designer, are turned on only after Tab is pressed, so they
        /// appear for keyboard navigation. The base result is returned unchanged.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool result = base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.Tab)
            {
                linkLabelNote1.ShowFocusRect = true;
                buttonCancel.ShowFocusRect = true;
                buttonNext.ShowFocusRect = true;
            }
            return result;
        }

        private void buttonCancel_MouseDown(object sender, MouseEventArgs e)
        {
            this.FormWelcome_MouseDown(sender, e);
            buttonCancel.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_cancel_clicked;
        }

        /// <summary>
        /// Forwards to the form handler so the drag origin is recorded, then shows the pressed
        /// image.
        /// </summary>
        private void buttonNext_MouseDown(object sender, MouseEventArgs e)
        {
            this.FormWelcome_MouseDown(sender, e);
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_click;
        }

        /// <summary>
        /// Lets a drag that starts on Next move the form.
        /// </summary>
        private void buttonNext_MouseMove(object sender, MouseEventArgs e)
        {
            this.FormWelcome_MouseMove(sender, e);
        }

        private void myButton1_Click(object sender, EventArgs e)
        {
            CLocalize.getInstance();
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
        }

        /// <summary>
        /// Disposes the designer component container when disposing is true, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: six 681-px text lines at X 37, the two image buttons and the
        /// background workers' handlers. Every label and the form itself send MouseDown and
        /// MouseMove to the drag handlers, because FormBorderStyle.None leaves no title bar.
        /// KeyPreview lets the form see keys before its controls, and scaling follows DPI from a
        /// 96-DPI design.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWelcome));
            labelNote4 = new Label();
            labelNote3 = new Label();
            labelNote2 = new Label();
            labelPleaseNote = new Label();
            labelWelcomeMSG1 = new Label();
            labelHeader = new Label();
            backgroundWorkerCheckBT = new BackgroundWorker();
            backgroundWorkerCloseIxtelinApps = new BackgroundWorker();
            buttonCancel = new CustomerFirmwareUpdater.MyButton();
            buttonNext = new CustomerFirmwareUpdater.MyButton();
            linkLabelNote1 = new UILinkLabel();
            SuspendLayout();
            // 
            // labelNote4
            // 
            labelNote4.BackColor = System.Drawing.Color.Transparent;
            labelNote4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelNote4.Location = new System.Drawing.Point(37, 541);
            labelNote4.Name = "labelNote4";
            labelNote4.Size = new System.Drawing.Size(681, 20);
            labelNote4.TabIndex = 28;
            labelNote4.Text = "label1";
            this.labelNote4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseDown);
            this.labelNote4.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseMove);
            // 
            // labelNote3
            // 
            labelNote3.BackColor = System.Drawing.Color.Transparent;
            labelNote3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelNote3.Location = new System.Drawing.Point(37, 514);
            labelNote3.Name = "labelNote3";
            labelNote3.Size = new System.Drawing.Size(681, 20);
            labelNote3.TabIndex = 27;
            labelNote3.Text = "label1";
            this.labelNote3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseDown);
            this.labelNote3.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseMove);
            // 
            // labelNote2
            // 
            labelNote2.BackColor = System.Drawing.Color.Transparent;
            labelNote2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelNote2.Location = new System.Drawing.Point(37, 487);
            labelNote2.Name = "labelNote2";
            labelNote2.Size = new System.Drawing.Size(681, 20);
            labelNote2.TabIndex = 26;
            labelNote2.Text = "label1";
            this.labelNote2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseDown);
            this.labelNote2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseMove);
            // 
            // labelPleaseNote
            // 
            labelPleaseNote.BackColor = System.Drawing.Color.Transparent;
            labelPleaseNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelPleaseNote.Location = new System.Drawing.Point(37, 433);
            labelPleaseNote.Name = "labelPleaseNote";
            labelPleaseNote.Size = new System.Drawing.Size(681, 20);
            labelPleaseNote.TabIndex = 25;
            labelPleaseNote.Text = "label1";
            this.labelPleaseNote.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseDown);
            this.labelPleaseNote.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseMove);
            // 
            // labelWelcomeMSG1
            // 
            labelWelcomeMSG1.BackColor = System.Drawing.Color.Transparent;
            labelWelcomeMSG1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelWelcomeMSG1.Location = new System.Drawing.Point(37, 368);
            labelWelcomeMSG1.Name = "labelWelcomeMSG1";
            labelWelcomeMSG1.Size = new System.Drawing.Size(681, 20);
            labelWelcomeMSG1.TabIndex = 23;
            labelWelcomeMSG1.Text = "label1";
            this.labelWelcomeMSG1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseDown);
            this.labelWelcomeMSG1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseMove);
            // 
            // labelHeader
            // 
            labelHeader.AutoSize = true;
            labelHeader.BackColor = System.Drawing.Color.Transparent;
            labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            labelHeader.ImeMode = ImeMode.NoControl;
            labelHeader.Location = new System.Drawing.Point(24, 4);
            labelHeader.Name = "labelHeader";
            labelHeader.Size = new System.Drawing.Size(356, 24);
            labelHeader.TabIndex = 22;
            labelHeader.Text = "IXTELIN TURRET FIRMWARE UPDATER";
            this.labelHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseDown);
            this.labelHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseMove);
            // 
            // backgroundWorkerCheckBT
            // 
            backgroundWorkerCheckBT.DoWork += new DoWorkEventHandler(backgroundWorkerCheckBT_DoWork);
            backgroundWorkerCheckBT.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerCheckBT_RunWorkerCompleted);
            // 
            // backgroundWorkerCloseIxtelinApps
            // 
            backgroundWorkerCloseIxtelinApps.DoWork += new DoWorkEventHandler(backgroundWorkerCloseIxtelinApps_DoWork);
            backgroundWorkerCloseIxtelinApps.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerCloseIxtelinApps_RunWorkerCompleted);
            // 
            // buttonCancel
            // 
            buttonCancel.BackColor = System.Drawing.Color.Transparent;
            buttonCancel.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_cancel_normal;
            buttonCancel.BackgroundImageLayout = ImageLayout.Center;
            buttonCancel.Cursor = Cursors.Default;
            buttonCancel.EnabledSet = true;
            buttonCancel.FlatAppearance.BorderSize = 0;
            buttonCancel.FlatStyle = FlatStyle.Flat;
            buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            buttonCancel.ForeColor = System.Drawing.Color.White;
            buttonCancel.ImeMode = ImeMode.NoControl;
            buttonCancel.Location = new System.Drawing.Point(480, 673);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.ShowFocusRect = false;
            buttonCancel.Size = new System.Drawing.Size(90, 27);
            buttonCancel.TabIndex = 2;
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += buttonCancel_Click;
            buttonCancel.Enter += buttonCancel_Enter;
            buttonCancel.Leave += buttonCancel_Leave;
            buttonCancel.MouseDown += buttonCancel_MouseDown;
            buttonCancel.MouseEnter += buttonCancel_MouseEnter;
            buttonCancel.MouseLeave += buttonCancel_MouseLeave;
            buttonCancel.MouseMove += FormWelcome_MouseMove;
            // 
            // buttonNext
            // 
            buttonNext.BackColor = System.Drawing.Color.Transparent;
            buttonNext.BackgroundImage = BLECustomerFWUNew.Properties.Resources.button_update_normal;
            buttonNext.BackgroundImageLayout = ImageLayout.Center;
            buttonNext.Cursor = Cursors.Default;
            buttonNext.EnabledSet = true;
            buttonNext.FlatAppearance.BorderSize = 0;
            buttonNext.FlatStyle = FlatStyle.Flat;
            buttonNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            buttonNext.ForeColor = System.Drawing.Color.White;
            buttonNext.ImeMode = ImeMode.NoControl;
            buttonNext.Location = new System.Drawing.Point(590, 673);
            buttonNext.Name = "buttonNext";
            buttonNext.ShowFocusRect = false;
            buttonNext.Size = new System.Drawing.Size(90, 27);
            buttonNext.TabIndex = 3;
            buttonNext.UseVisualStyleBackColor = false;
            buttonNext.Click += buttonNext_Click;
            buttonNext.Enter += buttonNext_Enter;
            buttonNext.Leave += buttonNext_Leave;
            buttonNext.MouseDown += buttonNext_MouseDown;
            buttonNext.MouseEnter += buttonNext_MouseEnter;
            buttonNext.MouseLeave += buttonNext_MouseLeave;
            buttonNext.MouseMove += buttonNext_MouseMove;
            // 
            // linkLabelNote1
            // 
            linkLabelNote1.ActiveLinkColor = System.Drawing.Color.Gray;
            linkLabelNote1.BackColor = System.Drawing.Color.Transparent;
            linkLabelNote1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            linkLabelNote1.ForeColor = System.Drawing.Color.White;
            linkLabelNote1.LinkBehavior = LinkBehavior.AlwaysUnderline;
            linkLabelNote1.LinkColor = System.Drawing.Color.White;
            linkLabelNote1.Location = new System.Drawing.Point(37, 460);
            linkLabelNote1.Name = "linkLabelNote1";
            linkLabelNote1.ShowFocusRect = false;
            linkLabelNote1.Size = new System.Drawing.Size(681, 20);
            linkLabelNote1.TabIndex = 1;
            linkLabelNote1.TabStop = true;
            linkLabelNote1.Text = "linkLabel1";
            linkLabelNote1.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabelNote1_LinkClicked);
            this.linkLabelNote1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseDown);
            this.linkLabelNote1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseMove);
            // 
            // FormWelcome
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackgroundImage = BLECustomerFWUNew.Properties.Resources.ProClickMini;
            BackgroundImageLayout = ImageLayout.Stretch;
            ClientSize = new System.Drawing.Size(720, 740);
            Controls.Add(buttonCancel);
            Controls.Add(buttonNext);
            Controls.Add(linkLabelNote1);
            Controls.Add(labelNote4);
            Controls.Add(labelNote3);
            Controls.Add(labelNote2);
            Controls.Add(labelPleaseNote);
            Controls.Add(labelWelcomeMSG1);
            Controls.Add(labelHeader);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            KeyPreview = true;
            Name = "FormWelcome";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "FormWelcome";
            FormClosed += FormWelcome_FormClosed;
            Load += FormWelcome_Load;
            Shown += FormWelcome_Shown;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormWelcome_MouseMove);
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
