/*
 * xUnit tests that drive the update wizard's forms against a Host test double, which is set up
 * from key=value strings such as "mode=dfu" or "pid=009B" and read back with Get. The tests use
 * Host's static helpers (Show, Start, Page, Click, Wait, Text, Enabled, Ctl, On, OnUI) to find
 * pages, press buttons and poll labels until they change. Several tests change static Common
 * fields such as MSUnReach and put them back in finally blocks, because other tests share that
 * state. Some reach private members of MouseUpdate through reflection to feed it an answer or to
 * watch its timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BLECustomerFWUNew.Resx;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using Xunit;
using static BLECustomerFWUNew.Tests.Host;

namespace BLECustomerFWUNew.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Crc32IsTheStandardOneAccumulatedUntilReset()
        {
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII string "123456789".
            Crc32 crc = new Crc32();
            // The input is split across two AddData calls, so the value must carry over between
            // calls and equal a single call on the whole string.
            crc.AddData(Encoding.ASCII.GetBytes("1234"));
            crc.AddData(Encoding.ASCII.GetBytes("56789"));
            Assert.Equal(0xCBF43926u, crc.CRC);
            // Without ResetCRC, the second run would continue from the first result and give a
            // different value.
            crc.ResetCRC();
            crc.AddData(Encoding.ASCII.GetBytes("123456789"));
            Assert.Equal(0xCBF43926u, crc.CRC);
        }

        /// <summary>
        /// Cancel in the fail box leaves the page on "update failed".
        /// </summary>
        static void CancelFailBox(MouseUpdate page)
        {
            // The lambda returns null until a form whose type is named MessageBoxForm is open, so
            // Wait keeps polling until the fail box appears.
            Form box = Wait(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
            // Setting DialogResult on a modal form closes it. The call goes through Invoke because
            // the box belongs to the UI thread.
            box.Invoke((Action)(() => box.DialogResult = DialogResult.Cancel));
            Wait(() => Text(page, "labelUpdateInfor") == ResourceStr.updatefail);
        }

        /// <summary>
        /// An error result, or a checksum that differs from what was sent, fails the update: with
        /// no retry left, the fail box; its Cancel leaves the page on "update failed".
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0x60, 0x01, 0x04 })]
        [InlineData(new byte[] { 0x60, 0x03, 0x01, 0, 0, 0, 0, 0x78, 0x56, 0x34, 0x12 })]
        public void DfuAnswerThatFailsEndsInTheFailBox(byte[] answer)
        {
            // With MSUnReach at 0 no retry is left, so a failed answer goes straight to the fail
            // box. The saved value is restored in finally for the other tests.
            int retries = Common.MSUnReach;
            Common.MSUnReach = 0;
            try
            {
                using (Host host = new Host("mode=dfu"))
                {
                    host.Show(Settings(), () => new MouseUpdate(new DeviceInterface()));
                    MouseUpdate page = Page<MouseUpdate>();
                    // The answer bytes become the IBuffer that the value-changed event would carry
                    // from the control characteristic.
                    DataWriter writer = new DataWriter();
                    writer.WriteBytes(answer);
                    var handler = typeof(MouseUpdate).GetMethod("DfuctlCharacteristic_ValueChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    // BeginInvoke runs the private handler on the page's thread without waiting
                    // for it, so this thread can go on to find and cancel the fail box. The sender
                    // is passed as null.
                    page.BeginInvoke((Action)(() => handler.Invoke(page, new object[] { null, new GattValueChangedEventArgs(writer.DetachBuffer()) })));
                    CancelFailBox(page);
                    // After Cancel, the Cancel button stays enabled so the user can leave the
                    // failed page.
                    Assert.True(Enabled(page, "buttonCancel"));
                }
            }
            finally
            {
                Common.MSUnReach = retries;
            }
        }

        [Fact]
        public void ImageOfWholeObjectsIsSentToTheLastByte()
        {
            // Both files share the stem Even8192, the firmware name passed to ToAddDfuMS below.
            string dat = Path.Combine(Common.appfolder, "Even8192.dat"), bin = Path.Combine(Common.appfolder, "Even8192.bin");
            byte[] image = new byte[8192];
            // A fixed seed makes the 8192-byte image the same on every run.
            new Random(1).NextBytes(image);
            File.WriteAllBytes(bin, image);
            File.WriteAllBytes(dat, new byte[] { 1, 3, 0, 0x00, 0x20, 0, 0 });
            try
            {
                using (Host host = new Host())
                {
                    // Update runs the whole transfer, and the host writes what it receives to
                    // received.bin in its own directory.
                    JobTests.Update(JobTests.ToAddDfuMS(host, firmware: "Even8192"));
                    // Comparing the full arrays checks every byte, including the last one.
                    Assert.Equal(image, File.ReadAllBytes(Path.Combine(host.Dir, "received.bin")));
                    Assert.Equal("1.03.00", host.Get("version"));
                }
            }
            finally
            {
                // The files are deleted in finally so the fake firmware does not stay in appfolder
                // after a failing run.
                File.Delete(dat);
                File.Delete(bin);
            }
        }

        [Fact]
        public void AddDfuMSLeavesADeviceOnTheNewVersionInNormalMode()
        {
            // The host starts at 1.03.00, the version that the update tests in this class end on,
            // so there is nothing to update.
            using (Host host = new Host("version=1.03.00"))
            {
                AddDfuMS page = JobTests.ToAddDfuMS(host);
                Wait(() => Text(page, "labelnewver") == ResourceStr.noupdaterequired);
                Assert.Equal(ResourceStr.noneedupdate, Text(page, "labelPromptMessage"));
                Assert.Equal(ResourceStr.mousever + "1.03.00", Text(page, "labeltargetver"));
                // The mode is still normal, so the page did not switch the device into update
                // mode.
                Assert.Equal("normal", host.Get("mode"));
                Assert.False(Enabled(page, "buttonNext"));
            }
        }

        /// <summary>
        /// Dock 009A asks the device its address before update mode, and finds the update-mode
        /// device by it.
        /// </summary>
        [Fact]
        public void AddDfuMSFor009AFindsTheUpdateModeDeviceByTheAddressItAsks()
        {
            using (Host host = new Host("pid=009B"))
            {
                // The found callback clears the stored update-mode address. The address checked
                // below can therefore only come from the page asking the device.
                AddDfuMS page = JobTests.ToAddDfuMS(host, "009A", "009B", found: () => Common.SetDFUMac(0));
                Wait(() => Enabled(page, "buttonNext"));
                Assert.Equal(0xC1A2B3C4D5E7UL, Common.GetDFUMac());
                Assert.Equal("dfu", host.Get("mode"));
            }
        }

        /// <summary>
        /// A first version request that fails reopens the device's service; the reply comes on
        /// the new one.
        /// </summary>
        [Fact]
        public void AddDfuMSReadsTheVersionThroughAReopenedService()
        {
            using (Host host = new Host())
            {
                // Disposing Common.Service as soon as the device is found makes the first version
                // request fail on the old service.
                AddDfuMS page = JobTests.ToAddDfuMS(host, found: () => Common.Service.Dispose());
                // 1.02.00 is the version the default host reports before any update.
                Wait(() => Text(page, "labelCurFWver") == ResourceStr.mousever + "1.02.00");
            }
        }

        /// <summary>
        /// Skip ends the page's search: a device that shows up afterwards is not connected.
        /// </summary>
        [Fact]
        public void SkippedConnectPageStopsSearchingForTheDevice()
        {
            // With pid 0000 the connect page finds no matching device before Skip is pressed.
            using (Host host = new Host("pid=0000"))
            {
                host.Start(Settings());
                Click(Page<FormWelcome>(), "buttonNext");
                Click(Page<ConectAtherisMS>(), "buttonCancel");
                Page<FormSummary>();
                // The host now reports 0095. The 2.5 s sleep gives a search that was left running
                // time to connect, so a null Common.Service shows none did.
                host.Set("pid=0095");
                Thread.Sleep(2500);
                Assert.Null(Common.Service);
            }
        }

        /// <summary>
        /// A search left running by a skipped AddDfuMS would take the update-mode device from the
        /// next run's page.
        /// </summary>
        [Fact]
        public void StartAgainUpdatesTheDeviceAfterAddDfuMSWasSkippedBeforeItsDeviceShowed()
        {
            using (Host host = new Host())
            {
                // The address is cleared again so the page must take its update-mode device from
                // this run. Cancel is pressed once the host is in dfu mode.
                AddDfuMS page = JobTests.ToAddDfuMS(host, found: () => Common.SetDFUMac(0));
                Wait(() => host.Get("mode") == "dfu");
                Click(page, "buttonCancel");
                // The host goes back to normal mode so the second run starts from the welcome page
                // with a normal device.
                host.Set("mode=normal");
                Click(Page<FormSummary>(), "myButtonstartagain");
                JobTests.Update(JobTests.FromWelcome());
                Assert.Equal("1.03.00", host.Get("version"));
            }
        }

        /// <summary>
        /// A control request that the device takes and leaves unanswered: 10 s later the
        /// transfer starts again and ends, or, with the device gone by then and no retry left,
        /// the fail box.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UnansweredDfuRequestRestartsTheTransferOrEndsInTheFailBox(bool gone)
        {
            // The retry count is saved here and restored in finally. Only the gone case lowers it
            // to 0.
            int retries = Common.MSUnReach;
            try
            {
                using (Host host = new Host())
                {
                    Click(JobTests.ToAddDfuMS(host), "buttonNext");
                    MouseUpdate page = Page<MouseUpdate>();
                    Click(page, "buttonUpdate");
                    var bar = Ctl<CustomProgressBar.CustomProgressBar>(page, "progressBarupdate");
                    Wait(() => On(bar, () => bar.Value) > 0);
                    // Turning off notifications on the control characteristic means the device
                    // still takes requests but its answers no longer arrive.
                    Common.dfuctlCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None).Wait();
                    // The private no-response timer is read through reflection so the test can
                    // wait until it starts.
                    var timer = (System.Timers.Timer)typeof(MouseUpdate).GetField("timersendsuccessnoresponse", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
                    // Answers already on their way arrive first; then the timer waits for one
                    // that won't come.
                    Thread.Sleep(100);
                    Wait(() => timer.Enabled);
                    if (!gone)
                    {
                        // A restarted transfer must end with MousePass set within 60 s and with
                        // the host on the new version.
                        Wait(() => Common.MousePass, 60000);
                        Assert.Equal("1.03.00", host.Get("version"));
                        return;
                    }
                    Common.MSUnReach = 0;
                    // Disposing the update-mode service leaves nothing to restart on, and with no
                    // retry left the page shows the fail box.
                    Common.DfuService.Dispose();
                    CancelFailBox(page);
                }
            }
            finally
            {
                Common.MSUnReach = retries;
            }
        }

        /// <summary>
        /// With nothing passed, the heading is "finished" and no rows show. With the mouse only, it
        /// fills the first row. With both, the dongle is listed first and the mouse second.
        /// </summary>
        [Theory]
        [InlineData(false, false, "finished", null, null)]
        [InlineData(false, true, "updatefinish", "OrochiV2mouse", null)]
        [InlineData(true, true, "updatefinish", "OrochiV2dongle", "OrochiV2mouse")]
        public void SummaryListsTheDevicesThatPassed(bool dongle, bool mouse, string heading, string row1, string row2)
        {
            using (Host host = new Host())
            {
                // The pass flags are set before the page is shown.
                Common.DonglePass = dongle;
                Common.MousePass = mouse;
                host.Show(Settings(), () => new FormSummary());
                FormSummary page = Page<FormSummary>();
                Assert.Equal(ResourceStr.ResourceManager.GetString(heading), Text(page, "labelupdatefinish"));
                Label dev1 = Ctl<Label>(page, "labeldev1"), dev2 = Ctl<Label>(page, "labeldev2");
                // Each row label is visible exactly when the case expects text for it.
                Assert.Equal(row1 != null, On(dev1, () => dev1.Visible));
                Assert.Equal(row2 != null, On(dev2, () => dev2.Visible));
                if (row1 != null)
                    Assert.Equal(ResourceStr.ResourceManager.GetString(row1), Text(page, "labeldev1"));
                if (row2 != null)
                    Assert.Equal(ResourceStr.ResourceManager.GetString(row2), Text(page, "labeldev2"));
            }
        }

        /// <summary>
        /// The welcome page's checks in their order (OS, adapter, radio, ready) and the notes of
        /// each product.
        /// </summary>
        [Theory]
        [InlineData("0094", "0095", false, true, true, "win8later", null, false)]
        [InlineData("009A", "009B", false, true, true, "win8later1", null, false)]
        [InlineData("0094", "0095", true, false, false, "noBT", "UsePCwithBTv4", false)]
        [InlineData("0094", "0095", true, true, false, "enableBT", "enableBT1", false)]
        [InlineData("009C", "009D", true, true, false, null, "enableBTconnectivity", false)]
        [InlineData("0F36", "0F36", true, true, false, "enableBT", "enableBT2", false)]
        [InlineData("0094", "0095", true, true, true, "welcomenote", "ConnectAnotherMouse", true)]
        [InlineData("0F36", "0F36", true, true, true, "welcomenote", "updateonedevice", true)]
        [InlineData("0249", "0248", true, true, true, "welcomenote", "shutdownrazerapps", true)]
        public void WelcomePageTellsWhatThePCLacks(string dock, string mouse, bool ossupport, bool havebt, bool bton, string note, string link, bool next)
        {
            using (Host host = new Host())
            {
                // The rows check what the page shows for each combination of OS support, adapter
                // and radio state. A null note or link is left unchecked.
                host.Show(Settings(dock, mouse), () => new FormWelcome(new DeviceInterface(), ossupport, havebt, bton, true));
                FormWelcome page = Page<FormWelcome>();
                if (note != null)
                    Assert.Equal(ResourceStr.ResourceManager.GetString(note), Text(page, "labelPleaseNote"));
                if (link != null)
                    Assert.Equal(string.Format(ResourceStr.ResourceManager.GetString(link), "Orochi V2"), Text(page, "linkLabelNote1"));
                // Next is enabled only in the rows where the OS is supported and Bluetooth is
                // present and on.
                Assert.Equal(next, Enabled(page, "buttonNext"));
            }
        }

        [Fact]
        public void StartMapsEachPageAndClearsTheRunBeforeTheWelcomePage()
        {
            using (Host host = new Host())
            {
                // The settings are read first, because the pages are created from them.
                Program.ReadSettings(Settings());
                // A passed mouse and a current version are set so the test can see whether
                // creating the pages clears them.
                Common.MousePass = true;
                Common.updateInfo.SetCurMouseFWVer("1.02.00");
                var pages = new[]
                {
                    PageIndex.WelcomePage, PageIndex.DongleUpdate, PageIndex.ConectAtherisMS, PageIndex.AddDfuMS,
                    PageIndex.ConectDFUMS, PageIndex.RemoveDFUMS, PageIndex.MouseUpdate, PageIndex.FormSummary,
                };
                // The forms are created on the UI thread, and each one is disposed as soon as its
                // type name is read.
                string[] types = OnUI(() => pages.Select(p =>
                {
                    using (Form f = Program.CreatePage(p, new DeviceInterface()))
                        return f.GetType().Name;
                }).ToArray());
                // DongleUpdate maps to ConectAtherisMS, and ConectDFUMS and RemoveDFUMS both map
                // to AddDfuMS.
                Assert.Equal(new[] { "FormWelcome", "ConectAtherisMS", "ConectAtherisMS", "AddDfuMS", "AddDfuMS", "AddDfuMS", "MouseUpdate", "FormSummary" }, types);
                // After the pages are created, the run's pass flag and current mouse version are
                // cleared.
                Assert.False(Common.MousePass);
                Assert.Equal("", Common.updateInfo.GetCurMouseFWVer());
            }
        }
    }
}
