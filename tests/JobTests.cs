using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BLECustomerFWUNew.Resx;
using Microsoft.Win32;
using Xunit;
using static BLECustomerFWUNew.Tests.Host;

namespace BLECustomerFWUNew.Tests
{
    /// <summary>
    /// One test a job, through the start as the program joins its pages.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The start, then FromWelcome.
        /// </summary>
        internal static AddDfuMS ToAddDfuMS(Host host, string dock = "0094", string mouse = "0095", string firmware = "OrochiV2", Action found = null)
        {
            host.Start(Settings(dock, mouse, firmware));
            return FromWelcome(found);
        }

        /// <summary>
        /// Welcome Next, then the connect page's Next once it has found the device (and done what
        /// the test does there).
        /// </summary>
        internal static AddDfuMS FromWelcome(Action found = null)
        {
            // The connect page's Next is enabled only once its search has found the device, so
            // waiting for it here keeps the click from coming before the connection exists; found
            // runs while the connect page still holds the device, before the test moves on.
            Click(Page<FormWelcome>(), "buttonNext");
            ConectAtherisMS connect = Page<ConectAtherisMS>();
            Wait(() => Enabled(connect, "buttonNext"));
            found?.Invoke();
            Click(connect, "buttonNext");
            return Page<AddDfuMS>();
        }

        /// <summary>
        /// Skip on the connect page, once its search for the device has ended.
        /// </summary>
        internal static void Skip(ConectAtherisMS connect)
        {
            // Cancel is clicked only after Next is enabled, that is, after the search has ended,
            // so the skip does not race a search pass that is still running.
            Wait(() => Enabled(connect, "buttonNext"));
            Click(connect, "buttonCancel");
        }

        /// <summary>
        /// From AddDfuMS once the update-mode device is connected, Update, until the page offers
        /// Next (enabled just before the device is marked as passed).
        /// </summary>
        internal static MouseUpdate Update(AddDfuMS adddfu)
        {
            Click(adddfu, "buttonNext");
            MouseUpdate page = Page<MouseUpdate>();
            Click(page, "buttonUpdate");
            // Both conditions are awaited, because the button's text turns to Next just before
            // Common.MousePass is set; waiting on the text alone could return before the device is
            // marked as passed.
            Wait(() => Common.MousePass && Text(page, "buttonUpdate") == ResourceStr.next);
            return page;
        }

        [Fact]
        public void StartOpensTheWelcomePageForAReadyPC()
        {
            using (Host host = new Host())
            {
                host.Start(Settings());
                FormWelcome page = Page<FormWelcome>();
                Assert.Equal("IXTELIN OROCHI V2 FIRMWARE UPDATER", On(page, () => page.Text));
                Assert.Equal(ResourceStr.welcomenote, Text(page, "labelPleaseNote"));
                Assert.True(Enabled(page, "buttonNext"));
                Assert.Equal("1", host.Get("displayrequest"));
            }
        }

        [Fact]
        public void SettingsLinkTurnsBluetoothOnAndTheWelcomePageBecomesReady()
        {
            using (Host host = new Host("radio=off"))
            {
                host.Start(Settings());
                FormWelcome page = Page<FormWelcome>();
                Assert.False(Enabled(page, "buttonNext"));
                // With radio=off, Next starts disabled; the link's private handler is called
                // directly with null sender and arguments, and the wait expects the page to see
                // the radio come on in the state file and enable Next.
                Call(page, "linkLabelNote1_LinkClicked", null, null);
                Wait(() => Enabled(page, "buttonNext"));
                Assert.Equal("on", host.Get("radio"));
                Assert.Equal(ResourceStr.welcomenote, Text(page, "labelPleaseNote"));
            }
        }

        [Fact]
        public void WelcomeNextLeadsToTheConnectPage()
        {
            using (Host host = new Host())
            {
                host.Start(Settings());
                Click(Page<FormWelcome>(), "buttonNext");
                ConectAtherisMS page = Page<ConectAtherisMS>();
                Assert.Equal(ResourceStr.switchmousetobt, Text(page, "labelswitchtobt"));
                Wait(() => Enabled(page, "buttonNext"));
            }
        }

        [Fact]
        public void WelcomeCancelEndsTheProgram()
        {
            using (Host host = new Host())
            {
                host.Start(Settings());
                Click(Page<FormWelcome>(), "buttonCancel");
                Assert.True(host.Ended());
                Assert.Equal("0", host.Get("displayrequest"));
            }
        }

        [Fact]
        public void ConnectPageFindsTheDeviceAndNextLeadsToAddDfuMS()
        {
            using (Host host = new Host())
            {
                AddDfuMS page = ToAddDfuMS(host);
                Assert.True(Common.mouseconn);
                Wait(() => Enabled(page, "buttonNext"));
                Assert.Equal(0xC1A2B3C4D5E7UL, Common.GetDFUMac());
            }
        }

        [Fact]
        public void AddDfuMSPutsAnOlderDeviceInUpdateModeAndNextLeadsToMouseUpdate()
        {
            using (Host host = new Host())
            {
                AddDfuMS page = ToAddDfuMS(host);
                Wait(() => Enabled(page, "buttonNext"));
                Assert.Equal(ResourceStr.mousever + "1.02.00", Text(page, "labelCurFWver"));
                Assert.Equal(ResourceStr.anupdaterequired, Text(page, "labelPromptMessage"));
                Assert.Equal("dfu", host.Get("mode"));
                Assert.Equal("OrochiV2_DFU", Common.CurDFUName);
                Click(page, "buttonNext");
                Assert.NotNull(Page<MouseUpdate>());
            }
        }

        [Fact]
        public void MouseUpdateSendsTheFirmwareAndTheDeviceRestartsWithTheNewVersion()
        {
            using (Host host = new Host())
            {
                MouseUpdate page = Update(ToAddDfuMS(host));
                Assert.Equal("1.03.00", host.Get("version"));
                Assert.Equal("normal", host.Get("mode"));
                Assert.Equal(File.ReadAllBytes(Common.strinitpktname), File.ReadAllBytes(Path.Combine(host.Dir, "received.dat")));
                Assert.Equal(File.ReadAllBytes(Common.strfwname), File.ReadAllBytes(Path.Combine(host.Dir, "received.bin")));
                var bar = Ctl<CustomProgressBar.CustomProgressBar>(page, "progressBarupdate");
                Assert.Equal(100, On(bar, () => bar.Value));
                Assert.Equal(ResourceStr.updatesuccessful, Text(page, "labelUpdateSucess"));
                Click(page, "buttonUpdate");
                Assert.Equal(ResourceStr.OrochiV2mouse, Text(Page<FormSummary>(), "labeldev1"));
            }
        }

        [Fact]
        public void StartAgainUpdatesTheDeviceASecondTime()
        {
            using (Host host = new Host())
            {
                Click(Update(ToAddDfuMS(host)), "buttonUpdate");
                // The version is set back, so that on the second pass the device is again older
                // than NewFWVer and AddDfuMS asks for an update once more.
                host.Set("version=1.02.00");
                Click(Page<FormSummary>(), "myButtonstartagain");
                // FromWelcome, not ToAddDfuMS, is used here, because the program is still running
                // and Start again has already shown a new welcome page.
                Click(Update(FromWelcome()), "buttonUpdate");
                Assert.Equal(ResourceStr.OrochiV2mouse, Text(Page<FormSummary>(), "labeldev1"));
                Assert.Equal("1.03.00", host.Get("version"));
                Assert.Equal("normal", host.Get("mode"));
            }
        }

        [Fact]
        public void DeviceLostDuringTheUpdateEndsInTheFailBoxAndRetryConnectsItAgain()
        {
            using (Host host = new Host())
            {
                AddDfuMS adddfu = ToAddDfuMS(host);
                Click(adddfu, "buttonNext");
                Click(Page<MouseUpdate>(), "buttonUpdate");
                host.Set("radio=off");
                Form box = Wait(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
                host.Set("radio=on");
                // Setting DialogResult closes the modal box with Retry, as a click on that button
                // would.
                box.Invoke((Action)(() => box.DialogResult = DialogResult.Retry));
                Update(Page<AddDfuMS>());
                Assert.Equal("1.03.00", host.Get("version"));
            }
        }

        [Fact]
        public void SummaryExitStartsSynapseAndTheAnneAppThatWelcomeNextClosed()
        {
            // The key is created under LocalMachine for this test only and deleted in finally,
            // together with BASH_ENV, so that later tests see neither.
            const string key = @"SOFTWARE\Wow6432Node\Ixtelin\Synapse3\IxtelinSynapse";
            using (Host host = new Host())
            {
                // The Anne app: a copy of bash named so; started again without arguments, it runs
                // BASH_ENV and ends.
                string anne = Path.Combine(host.Dir, "Anne");
                // A bash process named Anne stands in for the running app; first.HasExited after
                // Welcome Next shows that the program closed it.
                File.Copy("/bin/bash", anne);
                Process first = Process.Start(anne, "-c \"sleep 600; true\"");
                // bash runs BASH_ENV when it is started without a terminal, so the Anne copy that
                // the program starts again creates the .started file and ends.
                Environment.SetEnvironmentVariable("BASH_ENV", Path.Combine(host.Dir, "anne.sh"));
                File.WriteAllText(Path.Combine(host.Dir, "anne.sh"), "touch " + anne + ".started\n");
                string synapse = Path.Combine(host.Dir, "synapse");
                File.WriteAllText(synapse, "#!/bin/sh\ntouch " + synapse + ".started\n");
                Process.Start("chmod", "+x " + synapse).WaitForExit();
                using (RegistryKey reg = Registry.LocalMachine.CreateSubKey(key))
                    reg.SetValue("UIExePath", synapse);
                try
                {
                    host.Start(Settings());
                    Click(Page<FormWelcome>(), "buttonNext");
                    Skip(Page<ConectAtherisMS>());
                    Assert.True(first.HasExited);
                    Click(Page<FormSummary>(), "buttonClose");
                    Assert.True(host.Ended());
                    // Both programs are started as the program exits, so the test polls for their
                    // marker files after the run has ended.
                    Wait(() => File.Exists(synapse + ".started"));
                    Wait(() => File.Exists(anne + ".started"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("BASH_ENV", null);
                    Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\Ixtelin");
                }
            }
        }

        [Fact]
        public void SummaryStartAgainLeadsToTheWelcomePage()
        {
            using (Host host = new Host())
            {
                host.Start(Settings());
                FormWelcome first = Page<FormWelcome>();
                Click(first, "buttonNext");
                Skip(Page<ConectAtherisMS>());
                Click(Page<FormSummary>(), "myButtonstartagain");
                FormWelcome again = Page<FormWelcome>();
                // Start again builds a new welcome form, so this must be a different instance, and
                // the display-request count must still be 1, not 2.
                Assert.NotSame(first, again);
                Assert.True(Enabled(again, "buttonNext"));
                Assert.Equal("1", host.Get("displayrequest"));
            }
        }

        [Fact]
        public void DraggingALabelMovesTheWindow()
        {
            using (Host host = new Host())
            {
                host.Start(Settings());
                FormWelcome page = Page<FormWelcome>();
                Label header = Ctl<Label>(page, "labelHeader");
                Point before = On(page, () => page.Location);
                var raise = typeof(Control).GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                page.Invoke((Action)(() =>
                {
                    raise.First(m => m.Name == "OnMouseDown").Invoke(header, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
                    raise.First(m => m.Name == "OnMouseMove").Invoke(header, new object[] { new MouseEventArgs(MouseButtons.Left, 0, 30, 25, 0) });
                }));
                // The press is at (10,10) and the move is at (30,25) in label coordinates, so the
                // window is expected to move by 30−10 = 20 to the right and 25−10 = 15 down.
                Assert.Equal(new Point(before.X + 20, before.Y + 15), On(page, () => page.Location));
            }
        }
    }
}
