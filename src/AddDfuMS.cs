/*
 * Guides the user to put a Bluetooth LE device into the mode that exposes the service with GUID
 * Common.dfumadisonserviceguid, reads the device's firmware version, and then lets the user move
 * on to the next page. AddDfuMS_Shown subscribes RdCharacteristic_ValueChanged to
 * Common.rdCharacteristic before it writes a version request to Common.wrCharacteristic, so the
 * reply cannot arrive unheard. It also starts a worker that scans for that service. The handler
 * reads each reply according to curcmd: a version reply is compared with Common.GetNewFWVer and,
 * if older, leads to EnterBL (with a GetMIDCode round-trip first for dock ID 009A), and a
 * GET_MIDCODE reply sets the address that the scan matches. When the scan subscribes to the
 * control characteristic it sets Common.dfuconn and enables Next, and the button handlers choose
 * Common.NextPage before closing.
 */
using CustomerFirmwareUpdater;
using LocalizeT;
using System;
using BLECustomerFWUNew.Properties;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;
using System.Collections.Generic;
using System.ComponentModel;

namespace BLECustomerFWUNew
{
    /// <summary>
    /// Borderless form state is split between these fields and the static Common members, which
    /// later pages also read (DfuService, dfupktCharacteristic, dfuctlCharacteristic, dfuconn,
    /// NextPage).
    /// </summary>
    public class AddDfuMS : Form
    {
        /// <summary>
        /// Names the request most recently written, and RdCharacteristic_ValueChanged uses it to
        /// decide how to parse the next notification; GetMIDCode and EnterBL overwrite it.
        /// </summary>
        FWCMD curcmd;
        FWCMDStep curstep;
        /// <summary>
        /// Pointer position recorded on MouseDown, in the coordinates of the control that was
        /// pressed, and used by AddDfuMS_MouseMove to drag the form.
        /// </summary>
        private Point lastPoint;
        /// <summary>
        /// Handle of the Bluetooth settings process started by linkLabelBT_LinkClicked.
        /// </summary>
        Process btpair;
        DeviceInterface device;
        /// <summary>
        /// Counts version-request attempts up to Common.MAX_RETRY; both AddDfuMS_Shown and
        /// backgroundWorkerCheckFWVer_DoWork increment it, so together they never exceed the limit.
        /// </summary>
        int getfwverretry = 0;
        private IContainer components = null;
        private Label labelHeader;
        private UILinkLabel linkLabelBT;
        private Label labeltargetver;
        private Label labelCurFWver;
        private CustomerFirmwareUpdater.MyButton buttonNext;
        private CustomerFirmwareUpdater.MyButton buttonCancel;
        private BackgroundWorker backgroundWorkerCheckconnectdfu;
        private Label labelnewver;
        private Label labelPromptMessage;
        private TransparentRichTextBox rtbremovemouse;
        private TransparentRichTextBox rtb_AddDFU;
        /// <summary>
        /// The device is stored before InitializeComponent runs, so it is already set when the Load
        /// and Shown handlers fire.
        /// </summary>
        public AddDfuMS(DeviceInterface device)
        {
            this.device = device;
            InitializeComponent();
        }
        private FWCMDStatus curcmdstatus = FWCMDStatus.NULL;
        /// <summary>
        /// Sets the header, the instruction text with bold runs, and the background image from the
        /// OS build and the dock ID; the version labels are filled if a version is already known,
        /// then hidden until a reply arrives.
        /// </summary>
        private async void AddDfuMS_Load(object sender, EventArgs e)
        {
            this.DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            rtbremovemouse.ForeColor = Color.White;
            linkLabelBT.ForeColor = Color.White;
            if (Common.fordummy)
            {
                // The same header, with "(DUMMY)" added to the product name when Common.fordummy
                // is set.
                labelHeader.Text = string.Format(Resx.ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper() + "(DUMMY)");
            }
            else
            {
                labelHeader.Text = string.Format(Resx.ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            }
            labelHeader.ForeColor = Common.greendarktheme;
            Text = labelHeader.Text;
            OperatingSystem os = Environment.OSVersion;
            Debug.WriteLine(os.Version);
            // Build 22000 and above with major version 10 is the Windows 11 layout, which uses a
            // second instruction box and a different background.
            if (os.Version.Major == 10 && os.Version.Build >= 22000)
            {
                rtbremovemouse.Text = Resx.ResourceStr.setbeadvanced;
                // Each pair of SelectionStart/SelectionLength calls selects one substring found by
                // IndexOf, so the next SelectionFont bolds only that run.
                rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(Resx.ResourceStr.bldiscoverysetting);
                rtbremovemouse.SelectionLength = Resx.ResourceStr.bldiscoverysetting.Length;
                rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
                rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(Resx.ResourceStr.advanced);
                rtbremovemouse.SelectionLength = Resx.ResourceStr.advanced.Length;
                rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
                linkLabelBT.Text = Resx.ResourceStr.btsettinganddevices;
                var index = Resx.ResourceStr.btsettinganddevices.IndexOf(Resx.ResourceStr.btsettinganddevicesstr);
                linkLabelBT.LinkArea = new LinkArea(index, Resx.ResourceStr.btsettinganddevicesstr.Length);
                rtb_AddDFU.Visible = true;
                rtb_AddDFU.ForeColor = Color.White;
                rtb_AddDFU.Text = string.Format(Resx.ResourceStr.adddfu, Common.updateInfo.MouseDFUName);
                rtb_AddDFU.SelectionStart = rtb_AddDFU.Text.IndexOf(Resx.ResourceStr.adddevice);
                rtb_AddDFU.SelectionLength = Resx.ResourceStr.adddevice.Length;
                rtb_AddDFU.SelectionFont = new Font(rtb_AddDFU.Font, FontStyle.Bold);
                rtb_AddDFU.SelectionStart = rtb_AddDFU.Text.IndexOf(Common.updateInfo.MouseDFUName);
                rtb_AddDFU.SelectionLength = Common.updateInfo.MouseDFUName.Length;
                rtb_AddDFU.SelectionFont = new Font(rtb_AddDFU.Font, FontStyle.Bold);
                // The Windows 11 layout has an extra text box, so both message labels are moved
                // down 85 pixels to clear it.
                labelnewver.Location = new Point(labelnewver.Location.X, labelnewver.Location.Y + 85);
                labelPromptMessage.Location = new Point(labelPromptMessage.Location.X, labelPromptMessage.Location.Y + 85);
                BackgroundImage = Resources.connDFUDevWin11;
            }
            else
            {
                // These dock IDs share the instruction text with an "add Bluetooth or other
                // device" step, and the product's DFU name is shown in bold.
                if (Common.updateInfo.GetDockPID() == "0F2C" || Common.updateInfo.GetDockPID() == "009C" || Common.updateInfo.GetDockPID() == "00B4" || Common.updateInfo.GetDockPID() == "00B9" || Common.updateInfo.GetDockPID() == "009A")
                {
                    linkLabelBT.Text = Resx.ResourceStr.btsettinganddevices;
                    var index = Resx.ResourceStr.btsettinganddevices.IndexOf(Resx.ResourceStr.btsettinganddevicesstr);
                    linkLabelBT.LinkArea = new LinkArea(index, Resx.ResourceStr.btsettinganddevicesstr.Length);
                    rtbremovemouse.Text = string.Format(Resx.ResourceStr.adddfuglitterwireless, Common.updateInfo.MouseDFUName);
                    rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(Resx.ResourceStr.addBTorotherdevice);
                    rtbremovemouse.SelectionLength = Resx.ResourceStr.addBTorotherdevice.Length;
                    rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
                    rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(Common.updateInfo.MouseDFUName);
                    rtbremovemouse.SelectionLength = Common.updateInfo.MouseDFUName.Length;
                    rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
                }
                else if (Common.updateInfo.GetDockPID() == "0F36")
                {
                    // For 0F36 the pairing instructions stay hidden at first; buttonUpdate_Click
                    // shows them only after the user chooses to update.
                    linkLabelBT.Visible = false;
                    rtbremovemouse.Visible = false;
                }
                else
                {
                    linkLabelBT.Text = Resx.ResourceStr.btsetting;
                    var index = Resx.ResourceStr.btsetting.IndexOf(Resx.ResourceStr.btsettingstr);
                    linkLabelBT.LinkArea = new LinkArea(index, Resx.ResourceStr.btsettingstr.Length);
                    // The formatted instructions are followed by a run of spaces before the name
                    // is bolded and the whole text is selected.
                    rtbremovemouse.Text = string.Format(Resx.ResourceStr.adddfums, Common.updateInfo.MouseDFUName)+ "                              ";
                    rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(Common.updateInfo.MouseDFUName);
                    rtbremovemouse.SelectionLength = Common.updateInfo.MouseDFUName.Length;
                    rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
                    rtbremovemouse.SelectAll();
                }
                if (Common.updateInfo.GetDockPID() == "0F2C")
                {
                    BackgroundImage = Resources.conndfuARGB;
                }
                else if (Common.updateInfo.GetDockPID() == "0F36")
                {
                    BackgroundImage = Resources.galdania_chromapillow;
                }
                else
                {
                    BackgroundImage = Resources.connDFUDevWin10;
                }
            }
            // For 0F36 the left button reads Cancel; every other ID can skip this step, so it
            // reads Skip.
            if (Common.updateInfo.GetDockPID() == "0F36")
            {
                buttonCancel.Text = Resx.ResourceStr.cancel;
            }
            else
            {
                buttonCancel.Text = Resx.ResourceStr.skip;
            }
            // An empty current version means nothing has been read yet, so the labels keep their
            // designer text.
            if (Common.updateInfo.GetCurMouseFWVer() != "")
            {
                if (Common.updateInfo.GetDockPID() == "0249")
                {
                    Common.SetCtrText(labelCurFWver, Resx.ResourceStr.kbver + Common.updateInfo.GetCurMouseFWVer(), Common.lightgray);
                }
                else if (Common.updateInfo.GetDockPID() == "0F2C" || Common.updateInfo.GetDockPID() == "0F36")
                {
                    Common.SetCtrText(labelCurFWver, Resx.ResourceStr.devicever + Common.updateInfo.GetCurMouseFWVer(), Common.lightgray);
                }
                else
                {
                    Common.SetCtrText(labelCurFWver, Resx.ResourceStr.mousever + Common.updateInfo.GetCurMouseFWVer(), Common.lightgray);
                }
                // The target version is looked up from the current version through
                // Common.GetNewFWVer.
                Common.SetCtrText(labeltargetver, Resx.ResourceStr.newver + Common.GetNewFWVer(Common.updateInfo.GetCurMouseFWVer()), Common.greendarktheme);
            }
            // Both version labels stay hidden until RdCharacteristic_ValueChanged makes them
            // visible for a valid reply.
            labelCurFWver.Visible = false;
            labeltargetver.Visible = false;
            buttonCancel.ForeColor = Common.btnfontcolor;
            buttonNext.ForeColor = Common.btnfontcolor;
        }
        /// <summary>
        /// Runs on the thread that delivers the GATT notification, so every control change goes
        /// through Common.SetCtrText/SetControlVisiable or the Invoke-based button helpers.
        /// Exceptions inside each branch are swallowed, so a reply that is too short (fewer than 8
        /// bytes) is silently ignored.
        /// </summary>
        private void RdCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            var locale = CLocalize.getInstance();
            // Resource strings are looked up on this notification thread, so it is given the app's
            // chosen UI culture first.
            Thread.CurrentThread.CurrentUICulture = locale.getCulture();
            byte[] input;
            CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out input);
            if (curcmd == FWCMD.GET_FWVER)
            {
                try
                {
                    string fwver = "";

                    // A reply counts as valid only when byte 0 is at least 1 and byte 7 equals
                    // 0x02; bytes 0..2 are then the version parts.
                    if ((input[0] >= 1) && (input[7] == 0x02))
                    {
                        // For example, the bytes 1, 2, 3 produce "1.02.03", which new Version
                        // parses as 1.2.3.
                        fwver = string.Format("{0:D}.{1:D2}.{2:D2}", input[0], input[1], input[2]);
                        Common.updateInfo.SetCurMouseFWVer(fwver);
                        // The comparison is on the numbers, so "9.00.00" sorts before "10.00.00".
                        // A negative result means the device is older than the bundled firmware.
                        int ret = new Version(fwver).CompareTo(new Version(Common.GetNewFWVer(fwver)));
                        // The comparison result is stored so that buttonUpdate_Click can pick the
                        // update page when it is below zero, and the summary page otherwise.
                        Common.updateInfo.SetMouseSameVer(ret);
                        if (ret < 0)
                        {
                            Common.SetControlVisiable(labelCurFWver, true);
                            Common.SetControlVisiable(labeltargetver, true);
                            Common.SetControlVisiable(labelPromptMessage, true);
                            Common.SetControlVisiable(labelnewver, false);

                            Common.SetCtrText(labelPromptMessage, Resx.ResourceStr.anupdaterequired, Common.greendarktheme);
                            Common.SetControlVisiable(labelnewver, false);

                            if (Common.updateInfo.GetDockPID() == "0249")
                            {
                                Common.SetCtrText(labelCurFWver, Resx.ResourceStr.kbver + fwver, Common.lightgray);
                            }
                            else if (Common.updateInfo.GetDockPID() == "0F2C" || Common.updateInfo.GetDockPID() == "0F36")
                            {
                                Common.SetCtrText(labelCurFWver, Resx.ResourceStr.devicever + fwver, Common.lightgray);
                            }
                            else
                            {
                                Common.SetCtrText(labelCurFWver, Resx.ResourceStr.mousever + fwver, Common.lightgray);
                            }
                            Common.SetCtrText(labeltargetver, Resx.ResourceStr.newver + Common.GetNewFWVer(Common.updateInfo.GetCurMouseFWVer()), Common.greendarktheme);
                            // When an update is needed, Cancel is re-enabled on the UI thread;
                            // Next keeps its current enabled state except for 0F36, where it
                            // becomes an enabled Update button.
                            EnableMyButton(buttonCancel, true, Resources.button_cancel_normal);
                        
                            if (Common.updateInfo.GetDockPID() == "0F36")
                            {
                                SetMyButtonTxt(buttonNext, Resx.ResourceStr.update, Resources.button_update_normal);
                                EnableMyButton(buttonNext, true, Resources.button_update_normal);
                            }
                            else
                            {
                                SetMyButtonTxt(buttonNext, Resx.ResourceStr.next, Resources.button_update_normal);
                            }

                            // Dock 009A first asks for the code that sets Common's DFU address,
                            // and the GET_MIDCODE reply then calls EnterBL; every other ID calls
                            // EnterBL right away.
                            if (Common.updateInfo.GetDockPID() == "009A")
                            {
                                GetMIDCode();
                            }
                            else
                            {
                                EnterBL();
                            }

                        }
                        else
                        {
                            // When the device is already current, its version is shown in the
                            // target-version label, and the current-version label stays hidden.
                            if (Common.updateInfo.GetDockPID() == "0249")
                            {
                                Common.SetCtrText(labeltargetver, Resx.ResourceStr.kbver + fwver, Common.lightgray);
                            }
                            else if (Common.updateInfo.GetDockPID() == "0F2C" || Common.updateInfo.GetDockPID() == "0F36") 
                            {
                                Common.SetCtrText(labeltargetver, Resx.ResourceStr.devicever + fwver, Common.lightgray);
                            }
                            else
                            {
                                Common.SetCtrText(labeltargetver, Resx.ResourceStr.mousever + fwver, Common.lightgray);
                            }
                            Common.SetControlVisiable(labelCurFWver, false);
                            Common.SetControlVisiable(labeltargetver, true);
                            Common.SetControlVisiable(labelPromptMessage, true);
                            Common.SetControlVisiable(labelnewver, true);

                            Common.SetCtrText(labelPromptMessage, Resx.ResourceStr.noneedupdate, Common.greendarktheme);
                            if (Common.updateInfo.GetDockPID() == "0F36")
                            {
                                Common.SetCtrText(labelnewver, Resx.ResourceStr.noupdaterequired, Common.lightgray);
                                // For 0F36 with no update needed, Cancel is disabled and Next
                                // becomes Exit, which buttonUpdate_Click handles by closing the
                                // whole flow.
                                EnableMyButton(buttonCancel, false, Resources.button_cancel_normal);
                                SetMyButtonTxt(buttonNext, Resx.ResourceStr.exit, Resources.button_update_normal);
                                EnableMyButton(buttonNext, true, Resources.button_update_normal);
                            }
                            else
                            {
                                Common.SetCtrText(labelnewver, Resx.ResourceStr.noupdaterequired, Common.lightgray);
                                SetMyButtonTxt(buttonNext, Resx.ResourceStr.next, Resources.button_update_normal);
                            }
                        }
                        // curstep is reset only after a valid version reply; an invalid one leaves
                        // it unchanged.
                        curstep = FWCMDStep.NULL;
                    }
                    else
                    {
                        // An invalid reply shows the version label's prefix with no number, in
                        // red.
                        fwver = "";
                        if (Common.updateInfo.GetDockPID() == "0249")
                        {
                            Common.SetCtrText(labelCurFWver, Resx.ResourceStr.kbver + fwver, Color.Red);
                        }
                        else if (Common.updateInfo.GetDockPID() == "0F2C" || Common.updateInfo.GetDockPID() == "0F36")
                        {
                            Common.SetCtrText(labelCurFWver, Resx.ResourceStr.devicever + fwver, Color.Red);
                        }
                        else
                        {
                            Common.SetCtrText(labelCurFWver, Resx.ResourceStr.mousever + fwver, Color.Red);
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
            else if (curcmd == FWCMD.GET_MIDCODE)
            {
                try
                {
                    // Uses the same validity check as the version reply (byte 0 at least 1, byte 7
                    // equal to 0x02).
                    if ((input[0] >= 1) && (input[7] == 0x02))
                    {
                        // The first six bytes are joined as hex and read as one number plus one;
                        // for example, AA BB CC 00 11 22 gives 0xAABBCC001123. The scan in
                        // backgroundWorkerCheckconnectdfu_DoWork compares service IDs against this
                        // value.
                        Common.SetDFUMac(Convert.ToUInt64($"{input[0]:X2}{input[1]:X2}{input[2]:X2}{input[3]:X2}{input[4]:X2}{input[5]:X2}", 16) + 1);
                        EnterBL();
                        curstep = FWCMDStep.NULL;
                    }
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Sets curcmd before writing, so the reply is parsed as GET_MIDCODE. The loop makes a
        /// single pass, so the frame is written at most once, and a failed write or an exception
        /// goes unreported.
        /// </summary>
        private async void GetMIDCode()
        {
            curcmd = FWCMD.GET_MIDCODE;
            {
                int i;
                for (i = 0; i < 1; i++)
                {
                    try
                    {
                        DataWriter writer = new DataWriter();
                        byte[] frame = { 0x00, 0x00, 0x00, 0x00, 0x01, 0x8D, 0x00, 0x00 };
                        writer.WriteBytes(frame);
                        if (await Common.wrCharacteristic.WriteValueAsync(writer.DetachBuffer()) == GattCommunicationStatus.Success)
                        {
                            break;
                        };
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Sets curcmd to ENTER_BL, then writes the command frame. Only if that write succeeds does
        /// it send the two-byte HIDSequenceFrame as a second write. DetachBuffer empties the
        /// writer, so the same DataWriter can hold the second payload.
        /// </summary>
        private async void EnterBL()
        {
            curcmd = FWCMD.ENTER_BL;
            DataWriter writer = new DataWriter();
            {
                int i;
                for (i = 0; i < 1; i++)
                {
                    byte[] frame = { 0x00, 0x02, 0x00, 0x00, 0x01, 0x02, 0x00, 0x00 };
                    writer.WriteBytes(frame);
                }
            }
            byte[] HIDSequenceFrame = { 1, 0 };

            try
            {
                if (await Common.wrCharacteristic.WriteValueAsync(writer.DetachBuffer()) == GattCommunicationStatus.Success)
                {
                    writer.WriteBytes(HIDSequenceFrame);
                    await Common.wrCharacteristic.WriteValueAsync(writer.DetachBuffer());
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// bthprops.cpl is the Windows Bluetooth settings applet; it opens so the user can pair the
        /// device as the instructions describe.
        /// </summary>
        private void linkLabelBT_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            btpair = Process.Start("bthprops.cpl");
        }


        /// <summary>
        /// Polls every 100 ms for a service with the update-mode GUID. It stops when
        /// Common.dfuconn is true or the page is closed, so the loop runs until the device shows
        /// up or the user leaves. Because the handler is async void, the worker reports completion
        /// at its first await while this loop keeps running.
        /// </summary>
        private async void backgroundWorkerCheckconnectdfu_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            while (!IsDisposed)
            {
                try
                {
                    DeviceInformationCollection ServiceDevices;
                    string id = "";
                    int index = 0;
                    // Each pass re-enumerates every device exposing the service GUID, so a device
                    // paired while the page is open is picked up on the next pass.
                    ServiceDevices = await DeviceInformation.FindAllAsync(GattDeviceService.GetDeviceSelectorFromUuid(Common.dfumadisonserviceguid));
                    {
                        if (ServiceDevices.Count > 0)
                        {
                            for (int i = 0; i < ServiceDevices.Count; i++)
                            {
                                id = ServiceDevices[i].Id;
                                Common.CurDFUName = ServiceDevices[i].Name;
                                // Finds the first '#' after the braced GUID text in the device ID
                                // and steps back 12 characters, so the 12 characters just before
                                // that '#' are parsed as a hex address.
                                index = id.IndexOf('#', id.IndexOf(Common.dfumadisonserviceguid.ToString("B"))) - 12;
                                {
                                    // Only a service whose address equals the one stored by
                                    // Common.SetDFUMac (from the GET_MIDCODE reply or from the
                                    // original device ID plus one) is opened.
                                    if (Common.GetDFUMac() == Convert.ToUInt64(id.Substring(index, 12), 16))
                                    {
                                        Common.DfuService = await GattDeviceService.FromIdAsync(ServiceDevices[i].Id);
                                        if (Common.DfuService != null)
                                        {
                                            try
                                            {
                                                // Only the first characteristic with each GUID is
                                                // kept; if none is found, the existing Common value
                                                // is left as it is.
                                                IReadOnlyList<GattCharacteristic> pktCharacteristics = Common.DfuService.GetCharacteristics(Common.dfupktCharacteristicguid);
                                                {
                                                    if (pktCharacteristics.Count > 0)
                                                    {
                                                        Common.dfupktCharacteristic = pktCharacteristics[0];
                                                    }
                                                }
                                                IReadOnlyList<GattCharacteristic> ctlCharacteristics = Common.DfuService.GetCharacteristics(Common.dfuctlCharacteristicguid);
                                                {
                                                    if (ctlCharacteristics.Count > 0)
                                                    {
                                                        Common.dfuctlCharacteristic = ctlCharacteristics[0];
                                                    }
                                                }
                                                // Turning on notifications for the control
                                                // characteristic marks the connection as usable:
                                                // Next is enabled and dfuconn is set. The break
                                                // leaves only the for loop, and the dfuconn check
                                                // below ends the while loop.
                                                if (await Common.dfuctlCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify) == GattCommunicationStatus.Success)
                                                {
                                                    EnableMyButton(buttonNext, true, Resources.button_update_normal);
                                                    Common.dfuconn = true;
                                                    break;
                                                }
                                                // If notifications could not be enabled, the service
                                                // is disposed and every reference is cleared, so the
                                                // next pass starts clean and later pages never see a
                                                // half-set connection.
                                                Common.DfuService.Dispose();
                                                Common.dfupktCharacteristic = null;
                                                Common.DfuService = null;
                                                Common.dfuctlCharacteristic = null;
                                            }
                                            catch (Exception)
                                            {
                                                Common.DfuService.Dispose();
                                                Common.dfupktCharacteristic = null;
                                                Common.DfuService = null;
                                                Common.dfuctlCharacteristic = null;
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (Common.dfuconn)
                    {
                        break;
                    }
                    // Thread.Sleep blocks whichever pool thread runs the continuation; an
                    // exception anywhere in a pass is swallowed and the loop simply tries again.
                    Thread.Sleep(100);
                    ServiceDevices = null;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Nothing runs on completion; the scan loop ends on its own when dfuconn is set or the
        /// form is disposed.
        /// </summary>
        private void backgroundWorkerCheckconnectdfu_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// The action is chosen from the button's current text. Exit closes the flow, and Update
        /// (only for 0F36) switches to the pairing instructions with Next disabled. Whatever the
        /// text, once dfuconn is set the page moves on. This means that for 0F36 with the
        /// connection already made, pressing Update moves on right away.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            if (buttonNext.Text == Resx.ResourceStr.exit)
            {
                Common.NextPage = PageIndex.Close;
                this.Close();   
            }
            else if (buttonNext.Text == Resx.ResourceStr.update && Common.updateInfo.GetDockPID()== "0F36")
            {
                BackgroundImage = Resources.conndfuchromapillow;
                linkLabelBT.Visible = true;
                linkLabelBT.Text = Resx.ResourceStr.btsettinganddevices;
                var index = Resx.ResourceStr.btsettinganddevices.IndexOf(Resx.ResourceStr.btsettinganddevicesstr);
                linkLabelBT.LinkArea = new LinkArea(index, Resx.ResourceStr.btsettinganddevicesstr.Length);
                rtbremovemouse.Visible = true;
                rtbremovemouse.Text = string.Format(Resx.ResourceStr.adddfuglitterwireless, Common.updateInfo.MouseDFUName);
                rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(Resx.ResourceStr.addBTorotherdevice);
                rtbremovemouse.SelectionLength = Resx.ResourceStr.addBTorotherdevice.Length;
                rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
                rtbremovemouse.SelectionStart = rtbremovemouse.Text.IndexOf(Common.updateInfo.MouseDFUName);
                rtbremovemouse.SelectionLength = Common.updateInfo.MouseDFUName.Length;
                rtbremovemouse.SelectionFont = new Font(rtbremovemouse.Font, FontStyle.Bold);
                labelPromptMessage.Visible = false;
                SetMyButtonTxt(buttonNext, Resx.ResourceStr.next, Resources.button_update_normal);
                EnableMyButton(buttonNext, false, Resources.button_update_normal);
            }
            if (Common.dfuconn)
            {
                // A negative stored comparison (device older than the bundled firmware) leads to
                // the update page; equal or newer goes to the summary.
                if (Common.updateInfo.GetMouseSameVer() < 0)
                {
                    Thread.Sleep(100);
                    buttonNext.BackgroundImage = Resources.button_update_click;
                    Common.NextPage = PageIndex.MouseUpdate;
                    this.Close();
                }
                else
                {
                    Thread.Sleep(100);
                    buttonNext.BackgroundImage = Resources.button_update_click;
                    Common.NextPage = PageIndex.FormSummary;
                    this.Close();
                }
            }
        }
        /// <summary>
        /// Mouse PID 0F36 ends the flow; every other ID skips to the summary page with the pressed
        /// image shown.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Thread.Sleep(100);
            if (Common.updateInfo.GetMousePID()== "0F36")
            {
                Common.NextPage = PageIndex.Close;
            }
            else
            {
                Common.NextPage = PageIndex.FormSummary;
                buttonCancel.BackgroundImage = Resources.button_cancel_clicked;
            }
            
            this.Close();
        }

        private void AddDfuMS_MouseDown(object sender, MouseEventArgs e)
        {
            Trace.WriteLine(String.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            lastPoint = new Point(e.X, e.Y);
        }

        /// <summary>
        /// The form moves by how far the pointer has moved since MouseDown. Because MouseDown and
        /// MouseMove come from the same control, both points use the same coordinates, so the form
        /// can be dragged from any wired control.
        /// </summary>
        private void AddDfuMS_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Left += e.X - lastPoint.X;
                Top += e.Y - lastPoint.Y;
            }
        }

        #region myevents
        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Resources.button_cancel_hover;
        }

        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Resources.button_cancel_normal;
        }

        private void buttonUpdate_MouseEnter(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = Resources.button_update_hover;
        }

        private void buttonUpdate_MouseLeave(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = Resources.button_update_normal;
        }


        /// <summary>
        /// Writes the version request only while the shared retry count is below Common.MAX_RETRY.
        /// It reports the write status through e.Result, or Unreachable on an exception or once the
        /// limit is reached, and each attempt uses up one retry.
        /// </summary>
        private async void backgroundWorkerCheckFWVer_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (getfwverretry < Common.MAX_RETRY)
            {
                curcmd = FWCMD.GET_FWVER;
                curstep = FWCMDStep.NULL;
                DataWriter writer = new DataWriter();
                byte[] frame = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x81, 0x00, 0x00 };
                writer.WriteBytes(frame);
                try
                {
                    GattCommunicationStatus status = await Common.wrCharacteristic.WriteValueAsync(writer.DetachBuffer());
                    e.Result = status;
                }
                catch (Exception)
                {
                    e.Result = GattCommunicationStatus.Unreachable;
                }
                getfwverretry++;
            }
            else
            {
                e.Result = GattCommunicationStatus.Unreachable;
            }
        }

        private async void AddDfuMS_Shown(object sender, EventArgs e)
        {
            // The page defaults to closing the flow, so closing it any other way than Next or
            // Cancel ends the updater.
            Common.NextPage = PageIndex.Close;
            // The auto-sized header shrinks one point at a time until it fits within the form
            // width minus 48 pixels.
            while ((labelHeader.Width) > (this.Width - 48))
            {
                labelHeader.Font = new Font(labelHeader.Font.FontFamily, labelHeader.Font.Size - 1);
            }
            // The buttons are placed from the bottom-right corner: Next is 40 pixels from the
            // right edge, and Cancel sits Common.wspacebutton to its left.
            buttonNext.Location = new Point(this.Size.Width - buttonNext.Width - 40, this.Size.Height - buttonNext.Height- Common.hspacebtnbottom);
            buttonCancel.Location = new Point(buttonNext.Location.X - Common.wspacebutton - buttonCancel.Width, buttonNext.Location.Y);
            if (!backgroundWorkerCheckconnectdfu.IsBusy)
            {
                backgroundWorkerCheckconnectdfu.RunWorkerAsync();
            }
            try
            {
                // The handler is attached before the first request is written, so the version
                // reply is always handled.
                Common.rdCharacteristic.ValueChanged += RdCharacteristic_ValueChanged;
                while (getfwverretry < Common.MAX_RETRY)
                {
                    try
                    {
                        curcmd = FWCMD.GET_FWVER;
                        curstep = FWCMDStep.NULL;
                        DataWriter writer = new DataWriter();
                        byte[] frame = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x81, 0x00, 0x00 };
                        writer.WriteBytes(frame);
                        // A successful write ends the retries, and the answer comes back through
                        // RdCharacteristic_ValueChanged. A write that returns a non-success status
                        // without throwing just uses up one retry.
                        if (await Common.wrCharacteristic.WriteValueAsync(writer.DetachBuffer()) == GattCommunicationStatus.Success)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // A failed write means the connection is stale, so the service is disposed
                        // and rediscovered. If nothing is found, wrCharacteristic stays null, so
                        // the next attempt throws and comes back here until the retries run out.
                        Common.Service?.Dispose();
                        Common.Service = null;
                        Common.wrCharacteristic = null;
                        Common.rdCharacteristic = null;
                        int index = 0;
                        string id = "";
                        DeviceInformationCollection ServiceDevices = await DeviceInformation.FindAllAsync(GattDeviceService.GetDeviceSelectorFromUuid(Common.razerserviceguid));
                        {
                            if (ServiceDevices.Count > 0)
                            {
                                for (int i = 0; i < ServiceDevices.Count; i++)
                                {
                                    id = ServiceDevices[i].Id;
                                    // A service is picked when its ID contains both the device's
                                    // VID and PID strings.
                                    if (id.Contains(Common.updateInfo.GetMouseVID()) && id.Contains(Common.updateInfo.GetMousePID()))
                                    {
                                        // The 12 hex characters just before the '#' that follows
                                        // "PID" are the device's address; plus one, it becomes the
                                        // address the scan expects. For example, 001122334455
                                        // gives 0x001122334456.
                                        index = id.IndexOf('#', id.ToUpper().IndexOf("PID")) - 12;
                                        Common.SetDFUMac(Convert.ToUInt64(id.Substring(index, 12), 16) + 1);
                                        if (Common.Service != null)
                                        {
                                            Common.Service.Dispose();
                                        }
                                        Common.Service = await GattDeviceService.FromIdAsync(ServiceDevices[i].Id);
                                        if (Common.Service != null)
                                        {
                                            try
                                            {
                                                IReadOnlyList<GattCharacteristic> wrCharacteristics = Common.Service.GetCharacteristics(Common.razerwrCharacteristicguid);
                                                {
                                                    if (wrCharacteristics.Count > 0)
                                                    {
                                                        Common.wrCharacteristic = wrCharacteristics[0];
                                                    }
                                                }
                                                IReadOnlyList<GattCharacteristic> rdCharacteristics = Common.Service.GetCharacteristics(Common.razerrdCharacteristicguid);
                                                {
                                                    if (rdCharacteristics.Count > 0)
                                                    {
                                                        Common.rdCharacteristic = rdCharacteristics[0];
                                                        // The handler is attached again to the newly found
                                                        // read characteristic, because the old
                                                        // characteristic reference was dropped.
                                                        Common.rdCharacteristic.ValueChanged += RdCharacteristic_ValueChanged;
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No service was found at all, so the shared connection flag is
                                // cleared for the rest of the app.
                                Common.mouseconn = false;
                            }
                            ServiceDevices = null;
                        }
                    }
                    getfwverretry++;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion myevents

        private void AddDfuMS_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Focus rectangles start off in the designer; the first Tab press turns them on so
        /// keyboard users can see focus. The key is still passed on to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Tab)
            {
                linkLabelBT.ShowFocusRect = true;
                buttonCancel.ShowFocusRect = true;
                buttonNext.ShowFocusRect = true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Pressing on a button also records the drag origin, so dragging from the button moves the
        /// form, and it shows the pressed image.
        /// </summary>
        private void buttonNext_MouseDown(object sender, MouseEventArgs e)
        {
            AddDfuMS_MouseDown(sender, e);
            buttonNext.BackgroundImage = Resources.button_update_click;
        }

        private void buttonCancel_MouseDown(object sender, MouseEventArgs e)
        {
            AddDfuMS_MouseDown(sender,e);
            buttonCancel.BackgroundImage = Resources.button_cancel_clicked;
        }

        private void buttonCancel_Enter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Resources.button_cancel_hover;
        }

        private void buttonNext_Enter(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = Resources.button_update_hover;
        }

        private void buttonCancel_Leave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Resources.button_cancel_normal;

        }

        private void buttonNext_Leave(object sender, EventArgs e)
        {
            buttonNext.BackgroundImage = Resources.button_update_normal;
        }

        private delegate void EnableCtrldelegate(CustomerFirmwareUpdater.MyButton ctrl, bool enable,Image image);
        private void EnableMyBTN(CustomerFirmwareUpdater.MyButton ctrl, bool enable,Image image)
        {
            ctrl.Enabled = enable;
            ctrl.BackgroundImage = image;
        }
        /// <summary>
        /// Callers include the notification and scan threads, so the change is sent to the UI
        /// thread through Invoke when needed; the image argument is applied only on the Invoke
        /// path, and on the UI thread only Enabled changes.
        /// </summary>
        private void EnableMyButton(CustomerFirmwareUpdater.MyButton ctrl, bool enable, Image img)
        {
            if (ctrl.InvokeRequired)
            {
                EnableCtrldelegate d = new EnableCtrldelegate(EnableMyBTN);
                ctrl.Invoke(d, new object[] { ctrl, enable, img });
            }
            else
            {
                ctrl.Enabled = enable;
            }
        }


        private delegate void CtrlTxtdelegate(CustomerFirmwareUpdater.MyButton ctrl, string txt, Image img);
        private void MyBTNTxt(CustomerFirmwareUpdater.MyButton ctrl, string txt, Image img)
        {
            ctrl.Text = txt;
        }
        /// <summary>
        /// Sets the button text, sending the change to the UI thread through Invoke when called
        /// from a notification or worker thread.
        /// </summary>
        private void SetMyButtonTxt(CustomerFirmwareUpdater.MyButton ctrl, string txt, Image img)
        {
            if (ctrl.InvokeRequired)
            {
                CtrlTxtdelegate d = new CtrlTxtdelegate(MyBTNTxt);
                ctrl.Invoke(d, new object[] { ctrl, txt, img });
            }
            else
            {
                ctrl.Text = txt;
            }
        }

        /// <summary>
        /// Disposes the designer components container, then the form's own resources.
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
        /// Designer layout of the page. Next starts disabled with its disabled image, and becomes
        /// enabled only by the scan or by a version reply. Almost every control sends
        /// MouseDown/MouseMove to the drag handlers, so the borderless form can be moved from
        /// anywhere on it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddDfuMS));
            labelHeader = new Label();
            labeltargetver = new Label();
            labelCurFWver = new Label();
            backgroundWorkerCheckconnectdfu = new BackgroundWorker();
            labelnewver = new Label();
            labelPromptMessage = new Label();
            rtb_AddDFU = new TransparentRichTextBox();
            rtbremovemouse = new TransparentRichTextBox();
            buttonNext = new CustomerFirmwareUpdater.MyButton();
            buttonCancel = new CustomerFirmwareUpdater.MyButton();
            linkLabelBT = new UILinkLabel();
            SuspendLayout();
            // 
            // labelHeader
            // 
            labelHeader.AutoSize = true;
            labelHeader.BackColor = Color.Transparent;
            labelHeader.Font = new Font("Microsoft Sans Serif", 14.25F);
            labelHeader.ImeMode = ImeMode.NoControl;
            labelHeader.Location = new Point(24, 4);
            labelHeader.Name = "labelHeader";
            labelHeader.Size = new Size(356, 24);
            labelHeader.TabIndex = 3;
            labelHeader.Text = "IXTELIN TURRET FIRMWARE UPDATER";
            labelHeader.MouseDown += new MouseEventHandler(AddDfuMS_MouseDown);
            labelHeader.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // labeltargetver
            // 
            labeltargetver.AutoSize = true;
            labeltargetver.BackColor = Color.Transparent;
            labeltargetver.Font = new Font("Microsoft Sans Serif", 11.25F);
            labeltargetver.ImeMode = ImeMode.NoControl;
            labeltargetver.Location = new Point(36, 682);
            labeltargetver.Name = "labeltargetver";
            labeltargetver.Size = new Size(106, 18);
            labeltargetver.TabIndex = 23;
            labeltargetver.Text = "Latest Version:";
            labeltargetver.MouseDown += new MouseEventHandler(AddDfuMS_MouseDown);
            labeltargetver.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // labelCurFWver
            // 
            labelCurFWver.AutoSize = true;
            labelCurFWver.BackColor = Color.Transparent;
            labelCurFWver.Font = new Font("Microsoft Sans Serif", 11.25F);
            labelCurFWver.ImeMode = ImeMode.NoControl;
            labelCurFWver.Location = new Point(36, 652);
            labelCurFWver.Name = "labelCurFWver";
            labelCurFWver.Size = new Size(112, 18);
            labelCurFWver.TabIndex = 22;
            labelCurFWver.Text = "Mouse Version:";
            labelCurFWver.MouseDown += new MouseEventHandler(AddDfuMS_MouseDown);
            labelCurFWver.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // backgroundWorkerCheckconnectdfu
            // 
            backgroundWorkerCheckconnectdfu.DoWork += new DoWorkEventHandler(backgroundWorkerCheckconnectdfu_DoWork);
            backgroundWorkerCheckconnectdfu.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerCheckconnectdfu_RunWorkerCompleted);
            // 
            // labelnewver
            // 
            labelnewver.BackColor = Color.Transparent;
            labelnewver.Font = new Font("Microsoft Sans Serif", 11.25F);
            labelnewver.ImeMode = ImeMode.NoControl;
            labelnewver.Location = new Point(35, 439);
            labelnewver.Name = "labelnewver";
            labelnewver.Size = new Size(650, 25);
            labelnewver.TabIndex = 28;
            labelnewver.Text = "label1";
            labelnewver.TextAlign = ContentAlignment.MiddleCenter;
            labelnewver.Visible = false;
            labelnewver.MouseDown += new MouseEventHandler(AddDfuMS_MouseDown);
            labelnewver.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // labelPromptMessage
            // 
            labelPromptMessage.BackColor = Color.Transparent;
            labelPromptMessage.Font = new Font("Microsoft Sans Serif", 12F);
            labelPromptMessage.ImeMode = ImeMode.NoControl;
            labelPromptMessage.Location = new Point(35, 389);
            labelPromptMessage.Name = "labelPromptMessage";
            labelPromptMessage.Size = new Size(650, 30);
            labelPromptMessage.TabIndex = 27;
            labelPromptMessage.TextAlign = ContentAlignment.MiddleCenter;
            labelPromptMessage.Visible = false;
            labelPromptMessage.MouseDown += new MouseEventHandler(AddDfuMS_MouseDown);
            labelPromptMessage.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // rtb_AddDFU
            // 
            rtb_AddDFU.BorderStyle = BorderStyle.None;
            rtb_AddDFU.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rtb_AddDFU.Location = new Point(280, 250);
            rtb_AddDFU.Name = "rtb_AddDFU";
            rtb_AddDFU.ReadOnly = true;
            rtb_AddDFU.Size = new Size(385, 60);
            rtb_AddDFU.TabIndex = 30;
            rtb_AddDFU.TabStop = false;
            rtb_AddDFU.Text = "";
            rtb_AddDFU.Visible = false;
            // 
            // rtbremovemouse
            // 
            rtbremovemouse.BorderStyle = BorderStyle.None;
            rtbremovemouse.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rtbremovemouse.Location = new Point(280, 91);
            rtbremovemouse.Name = "rtbremovemouse";
            rtbremovemouse.ReadOnly = true;
            rtbremovemouse.Size = new Size(385, 60);
            rtbremovemouse.TabIndex = 29;
            rtbremovemouse.TabStop = false;
            rtbremovemouse.Text = "";
            rtbremovemouse.MouseDown += new MouseEventHandler(AddDfuMS_MouseDown);
            rtbremovemouse.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // buttonNext
            // 
            buttonNext.AutoSize = true;
            buttonNext.BackColor = Color.Transparent;
            buttonNext.BackgroundImage = Resources.button_update_disabled;
            buttonNext.BackgroundImageLayout = ImageLayout.Center;
            buttonNext.Cursor = Cursors.Hand;
            buttonNext.Enabled = false;
            buttonNext.EnabledSet = true;
            buttonNext.FlatAppearance.BorderSize = 0;
            buttonNext.FlatStyle = FlatStyle.Flat;
            buttonNext.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            buttonNext.ForeColor = Color.White;
            buttonNext.ImeMode = ImeMode.NoControl;
            buttonNext.Location = new Point(590, 673);
            buttonNext.Margin = new Padding(0);
            buttonNext.Name = "buttonNext";
            buttonNext.ShowFocusRect = false;
            buttonNext.Size = new Size(90, 27);
            buttonNext.TabIndex = 23;
            buttonNext.TabStop = false;
            buttonNext.Text = "NEXT";
            buttonNext.UseVisualStyleBackColor = false;
            buttonNext.Click += new EventHandler(buttonUpdate_Click);
            buttonNext.Enter += new EventHandler(buttonNext_Enter);
            buttonNext.Leave += new EventHandler(buttonNext_Leave);
            buttonNext.MouseDown += new MouseEventHandler(buttonNext_MouseDown);
            buttonNext.MouseEnter += new EventHandler(buttonUpdate_MouseEnter);
            buttonNext.MouseLeave += new EventHandler(buttonUpdate_MouseLeave);
            buttonNext.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // buttonCancel
            // 
            buttonCancel.AutoSize = true;
            buttonCancel.BackColor = Color.Transparent;
            buttonCancel.BackgroundImage = Resources.button_cancel_normal;
            buttonCancel.BackgroundImageLayout = ImageLayout.Center;
            buttonCancel.Cursor = Cursors.Hand;
            buttonCancel.EnabledSet = true;
            buttonCancel.FlatAppearance.BorderSize = 0;
            buttonCancel.FlatStyle = FlatStyle.Flat;
            buttonCancel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            buttonCancel.ForeColor = Color.White;
            buttonCancel.ImeMode = ImeMode.NoControl;
            buttonCancel.Location = new Point(480, 673);
            buttonCancel.Margin = new Padding(0);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.ShowFocusRect = false;
            buttonCancel.Size = new Size(90, 27);
            buttonCancel.TabIndex = 22;
            buttonCancel.TabStop = false;
            buttonCancel.Text = "CANCEL";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            buttonCancel.Enter += new EventHandler(buttonCancel_Enter);
            buttonCancel.Leave += new EventHandler(buttonCancel_Leave);
            buttonCancel.MouseDown += new MouseEventHandler(buttonCancel_MouseDown);
            buttonCancel.MouseEnter += new EventHandler(buttonCancel_MouseEnter);
            buttonCancel.MouseLeave += new EventHandler(buttonCancel_MouseLeave);
            buttonCancel.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // linkLabelBT
            // 
            linkLabelBT.ActiveLinkColor = Color.Gray;
            linkLabelBT.BackColor = Color.Transparent;
            linkLabelBT.Font = new Font("Microsoft Sans Serif", 11.25F);
            linkLabelBT.ForeColor = Color.White;
            linkLabelBT.LinkBehavior = LinkBehavior.AlwaysUnderline;
            linkLabelBT.LinkColor = Color.White;
            linkLabelBT.Location = new Point(280, 150);
            linkLabelBT.Name = "linkLabelBT";
            linkLabelBT.ShowFocusRect = false;
            linkLabelBT.Size = new Size(385, 30);
            linkLabelBT.TabIndex = 11;
            linkLabelBT.TabStop = true;
            linkLabelBT.Text = "Open Bluetooth Settings.";
            linkLabelBT.TextAlign = ContentAlignment.MiddleLeft;
            linkLabelBT.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabelBT_LinkClicked);
            linkLabelBT.MouseDown += new MouseEventHandler(AddDfuMS_MouseDown);
            linkLabelBT.MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            // 
            // AddDfuMS
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoValidate = AutoValidate.Disable;
            BackgroundImage = Resources.connDFUDevWin11;
            BackgroundImageLayout = ImageLayout.Stretch;
            ClientSize = new Size(720, 740);
            Controls.Add(rtb_AddDFU);
            Controls.Add(rtbremovemouse);
            Controls.Add(labelnewver);
            Controls.Add(labelPromptMessage);
            Controls.Add(labelHeader);
            Controls.Add(labelCurFWver);
            Controls.Add(labeltargetver);
            Controls.Add(buttonNext);
            Controls.Add(buttonCancel);
            Controls.Add(linkLabelBT);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "AddDfuMS";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "AddDfuMS";
            FormClosed += new FormClosedEventHandler(AddDfuMS_FormClosed);
            Load += new EventHandler(AddDfuMS_Load);
            Shown += new EventHandler(AddDfuMS_Shown);
            MouseDown += new MouseEventHandler(AddDfuMS_MouseDown);
            MouseMove += new MouseEventHandler(AddDfuMS_MouseMove);
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
