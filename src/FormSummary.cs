/*
 * Shows the closing screen of a run and lets the user either exit or start over. Load picks the
 * header, status texts and device names from the product ID in Common.updateInfo and from the
 * Common.DonglePass and Common.MousePass flags. Shown then fits the header to the window and
 * places the two buttons. Each button writes Common.NextPage before closing the form: Close for
 * Exit, WelcomePage for Start Again. The window has no border, so mouse press and move handlers,
 * sharing lastPoint, let any label, button or the form itself drag the window.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using BLECustomerFWUNew.Resx;
using CustomerFirmwareUpdater;

namespace BLECustomerFWUNew
{
    public partial class FormSummary : Form
    {
        /// <summary>
        /// Subkey opened under HKLM by GetSynapseInstallPath; the value named by registryName is
        /// read from it as the path to launch on Exit.
        /// </summary>
        const string registryKey = @"SOFTWARE\Wow6432Node\Ixtelin\Synapse3\IxtelinSynapse";
        const string registryName = "UIExePath";
        /// <summary>
        /// Press position in the coordinates of whichever control got the MouseDown; MouseMove on
        /// that same control compares against it to move the window.
        /// </summary>
        private Point lastPoint;

        public FormSummary()
        {
            InitializeComponent();
        }

        private void FormSummary_Load(object sender, EventArgs e)
        {
            this.DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            buttonClose.Text = ResourceStr.exit;
            myButtonstartagain.Text = ResourceStr.startagain;
            buttonClose.ForeColor = Common.btnfontcolor;
            myButtonstartagain.ForeColor = Common.btnfontcolor;

            Common.RestoreSleep();

            // Title is a format string whose {0} receives the upper-cased product name, with
            // "(DUMMY)" appended when Common.fordummy is set; upper-casing the format leaves "{0}"
            // unchanged.
            if (Common.fordummy == true)
                labelHeader.Text = (string.Format(ResourceStr.Title.ToUpper(), (Common.updateInfo.GetProductName() + "(DUMMY)").ToUpper()));
            else
                labelHeader.Text = (string.Format(ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper()));

            labelHeader.ForeColor = Common.greendarktheme;
            this.Text = labelHeader.Text;
            string strdonglename = "", strmousename="";

            // These five IDs get the alternate completion texts. The match is exact and
            // case-sensitive, so "009d" would take the else branch.
            if (Common.updateInfo.GetMousePID() == "009D" || Common.updateInfo.GetMousePID() == "0F2D" || Common.updateInfo.GetMousePID() == "00B5"
                || Common.updateInfo.GetMousePID() == "00BA"
                || Common.updateInfo.GetMousePID() == "009B")
            {
                labelupdatefinish.Text = ResourceStr.updatecomplete;
                labeldevupdatenew.Text = ResourceStr.deviceupdatenewver1;
            }
            else
            {
                labelupdatefinish.Text = ResourceStr.updatefinish;
                labeldevupdatenew.Text = ResourceStr.deviceupdatenewver;
            }
            labeldevupdatenew.ForeColor = Color.White;
            labeldev1.ForeColor = Color.White;
            labeldev2.ForeColor = Color.White;

            labelupdatefinish.ForeColor = Common.greendarktheme;

            // Counts how many of the two pass flags are set (0 to 2); the switch below uses this
            // count to decide how many device lines to show.
            int nstatusenable = 0;

            if (Common.DonglePass == true)
                nstatusenable++;
            if (Common.MousePass == true)
                nstatusenable++;

                // The box starts ticked on every load, so Exit launches the external program
                // unless the user clears it.
                checkBoxlaunchsynapse.Text = ResourceStr.launchsynapse;
            checkBoxlaunchsynapse.Checked = true;
            checkBoxlaunchsynapse.ForeColor = Color.White;


            // Picks the dongle and device names shown in labeldev1 and labeldev2; any ID not
            // listed here gets the final default pair.
            if (Common.updateInfo.GetMousePID() == "0082")
            {
                strdonglename = ResourceStr.basiliskxdonglename;
                strmousename = ResourceStr.basiliskxmousename;
            }
            else if (Common.updateInfo.GetMousePID() == "0248")
            {
                strdonglename = ResourceStr.protypedonglename;
                strmousename = ResourceStr.protypekbname;
            }
            else if (Common.updateInfo.GetMousePID() == "0095")
            {
                strdonglename = ResourceStr.OrochiV2dongle;
                strmousename = ResourceStr.OrochiV2mouse;
            }
            else if (Common.updateInfo.GetMousePID() == "009D")
            {
                strdonglename = ResourceStr.wirelessUSBdongle;
                strmousename = ResourceStr.DeathAdderV2XHyperSpeedmouse;
            }
            else if (Common.updateInfo.GetMousePID() == "0F2D")
            {
                strdonglename = ResourceStr.glitterwirelessdongle;
                strmousename = ResourceStr.glitterwirelessdevice;
            }
            else if (Common.updateInfo.GetMousePID() == "00B5")
            {
                strdonglename = ResourceStr.wirelessUSBdongle;
                strmousename = ResourceStr.NagaV2Hyperspeedmouse;
            }
            else if (Common.updateInfo.GetMousePID() == "00BA")
            {
                strdonglename = ResourceStr.wirelessUSBdongle;
                // A literal rather than a resource string, so this name reads the same in every
                // language.
                strmousename = @"●   Ixtelin Basilisk V3 X HyperSpeed mouse";
            }
            else if (Common.updateInfo.GetMousePID() == "009B")
            {
                strdonglename = ResourceStr.wirelessUSBdongle;
                strmousename = ResourceStr.ProClickMiniMouse;
            }
            else
            {
                strdonglename = ResourceStr.Atherisdongle;
                strmousename = ResourceStr.Atherismouse;
            }

            int i;

            // With zero passes, both headline texts are replaced and no device lines show. With
            // one pass, only the first line shows. With two, both lines show.
            switch (nstatusenable)
            {
                case 0:
                    labelupdatefinish.Text = ResourceStr.finished;
                    labeldevupdatenew.Text = ResourceStr.nodevupdated;
                    labeldev1.Visible = false;
                    labeldev2.Visible = false;
                    break;

                case 1:
                    labeldev1.Visible = true;
                    labeldev2.Visible = false;
                    // A count of 1 means exactly one flag is set; the dongle flag is tested first.
                    if (Common.DonglePass == true)
                        labeldev1.Text = strdonglename;
                    else if (Common.MousePass == true)
                        labeldev1.Text = strmousename;
                    break;

                case 2:
                    i = 0;
                    labeldev1.Visible = true;
                    labeldev2.Visible = true;
                    // Tracks how many lines are filled. With both flags set, the dongle sets i to
                    // 1, so the device name goes to labeldev2.
                    if (Common.DonglePass == true)
                    {
                        i++;
                        labeldev1.Text = strdonglename;
                    }
                    if (Common.MousePass == true)
                    {
                        if (i == 0)
                            labeldev1.Text = strmousename;
                        else
                            labeldev2.Text = strmousename;
                        i++;
                    }
                    break;
            }
        }

        /// <summary>
        /// Deletes the firmware and init-packet files, then the .dat and .bin files named by
        /// MouseDFUName2 in the application directory, and exits the whole application. The names
        /// are joined directly to ApplicationBase, which relies on it ending with a separator.
        /// </summary>
        private void buttonStart_Click(object sender, EventArgs e)
        {
            File.Delete(Common.strfwname);
            File.Delete(Common.strinitpktname);

            File.Delete(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + Common.updateInfo.MouseDFUName2 + ".dat");
            File.Delete(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + Common.updateInfo.MouseDFUName2 + ".bin");

            BackgroundImage = Properties.Resources.button_update_click;
            
            Common.RestoreSleep();
            Application.Exit();
        }
        private void FormSummary_MouseDown(object sender, MouseEventArgs e)
        {
            Trace.WriteLine(string.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            lastPoint = new Point(e.X, e.Y);
        }
        /// <summary>
        /// Moves the window by the offset from the press point. For example, a press at (10,5)
        /// followed by a move at (15,8) shifts the window 5 px right and 3 px down. The window
        /// follows the cursor, so the next event reports near (10,5) again and the offsets do not
        /// pile up.
        /// </summary>
        private void FormSummary_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Left += e.X - lastPoint.X;
                this.Top += e.Y - lastPoint.Y;
            }
        }


        private void labelHeader_Click(object sender, EventArgs e)
        {

        }

        private void FormSummary_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Defaults NextPage to Close, so any way of closing except Start Again ends at Close.
        /// </summary>
        private void FormSummary_Shown(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            // Shrinks the font one point at a time until the header fits within the window width
            // less 48 px (672 px at the designed 720 width). This works because the label is
            // AutoSize, so its Width recalculates after each font change.
            while (labelHeader.Width > this.Width - 48)
                labelHeader.Font = new Font(labelHeader.Font.FontFamily, labelHeader.Font.Size - 1);

            // Anchors Exit 40 px from the right edge and hspacebtnbottom from the bottom. Start
            // Again sits wspacebutton to its left on the same row. The window is borderless, so
            // Size equals the client area.
            buttonClose.Location = new Point(this.Size.Width - buttonClose.Width - 40, this.Size.Height - buttonClose.Height - Common.hspacebtnbottom);
            myButtonstartagain.Location = new Point(buttonClose.Location.X - Common.wspacebutton - myButtonstartagain.Width, buttonClose.Location.Y);
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            // Close does not stop this handler, so the launch below still runs after the form
            // closes.
            this.Close();

            if (checkBoxlaunchsynapse.Checked == true)
            {
                string synapseinstallpath = GetSynapseInstallPath();
                // The process is started only when a path was read. OpenAnne runs whenever the box
                // is ticked, whether or not a path was found.
                if (synapseinstallpath != "" )
                {
                    Process pr = new Process();
                    pr.StartInfo = new ProcessStartInfo(synapseinstallpath);
                    pr.StartInfo.UseShellExecute = false;
                    pr.Start();
                    // Dispose frees this Process object's resources; the started program keeps
                    // running.
                    pr.Dispose();
                }
                Common.OpenAnne();
            }
        }

        /// <summary>
        /// Overrides the Close value set in Shown, so the next page becomes WelcomePage.
        /// </summary>
        private void myButtonstartagain_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.WelcomePage;
            Close();
        }

        /// <summary>
        /// The hover images here and in the Enter handlers mark both mouse-over and keyboard focus;
        /// the Leave handlers put back the normal image.
        /// </summary>
        private void buttonClose_MouseEnter(object sender, EventArgs e)
        {
            buttonClose.BackgroundImage = Properties.Resources.button_update_hover;
        }

        private void buttonClose_MouseLeave(object sender, EventArgs e)
        {
            buttonClose.BackgroundImage = Properties.Resources.button_update_normal;
        }

        private void myButtonstartagain_MouseEnter(object sender, EventArgs e)
        {
            myButtonstartagain.BackgroundImage = Properties.Resources.button_cancel_hover;
        }

        private void myButtonstartagain_MouseLeave(object sender, EventArgs e)
        {
            myButtonstartagain.BackgroundImage = Properties.Resources.button_cancel_normal;
        }

        /// <summary>
        /// Returns the UIExePath value as a string. An empty string means no key was found, no
        /// value was found (GetValue's default is ""), or any exception occurred.
        /// </summary>
        private string GetSynapseInstallPath()
        {
            try
            {
                string synapsepath = "";
                RegistryKey regkey = Registry.LocalMachine.OpenSubKey(registryKey);

                if (regkey != null)
                {
                    synapsepath = regkey.GetValue(registryName, "").ToString();
                    regkey.Close();
                }
                return synapsepath;
            }

            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The first Tab press turns on focus rectangles for both buttons, and they stay on
        /// afterwards. The key is still passed to the base class, so Tab keeps moving focus.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Tab)
            {
                myButtonstartagain.ShowFocusRect = true;
                buttonClose.ShowFocusRect = true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Records the press point first so the button can drag the window, since its MouseMove is
        /// wired to FormSummary_MouseMove; then shows the pressed image.
        /// </summary>
        private void myButtonstartagain_MouseDown(object sender, MouseEventArgs e)
        {
            FormSummary_MouseDown(sender, e);
            myButtonstartagain.BackgroundImage = Properties.Resources.button_cancel_clicked;
        }

        private void buttonClose_MouseDown(object sender, MouseEventArgs e)
        {
            FormSummary_MouseDown(sender, e);
            buttonClose.BackgroundImage = Properties.Resources.button_update_click;
        }

        private void myButtonstartagain_Enter(object sender, EventArgs e)
        {
            myButtonstartagain.BackgroundImage = Properties.Resources.button_cancel_hover;
        }

        private void myButtonstartagain_Leave(object sender, EventArgs e)
        {
            myButtonstartagain.BackgroundImage = Properties.Resources.button_cancel_normal;
        }

        private void buttonClose_Enter(object sender, EventArgs e)
        {
            buttonClose.BackgroundImage = Properties.Resources.button_update_hover;
        }

        private void buttonClose_Leave(object sender, EventArgs e)
        {
            buttonClose.BackgroundImage = Properties.Resources.button_update_normal;
        }
    }

}
