using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace BLECustomerFWUNew.Tests
{
    /// <summary>
    /// One run of the program, or one page of it, on a UI thread of its own, against a stand-in
    /// state file of its own.
    /// </summary>
    sealed class Host : IDisposable
    {
        internal static readonly string Stubs = Path.GetFullPath(Path.Combine(Common.appfolder, "../../../../stubs"));

        internal readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "blefwu-" + Guid.NewGuid().ToString("N"))).FullName;

        Thread ui;

        internal string State
        {
            get { return Path.Combine(Dir, "ble.state"); }
        }

        /// <summary>
        /// The example state, with the given values in place of its own (e.g. "radio=off").
        /// </summary>
        internal Host(params string[] values)
        {
            string state = File.ReadAllText(Path.Combine(Stubs, "example.state"));
            foreach (string value in values)
                state = Regex.Replace(state, "(?m)^" + value.Split('=')[0] + "=.*$", value);
            File.WriteAllText(State, state);
            Environment.SetEnvironmentVariable("BLESTUB_STATE", State);
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(Stubs))
                Environment.SetEnvironmentVariable("PATH", Stubs + ":" + path);
        }

        internal static NameValueCollection Settings(string dock = "0094", string mouse = "0095", string firmware = "OrochiV2")
        {
            return new NameValueCollection
            {
                { "ProductName", "Orochi V2" }, { "MouseVID", "1F3A" }, { "MousePID", mouse }, { "DockPID", dock },
                { "MouseDFUName", "OrochiV2_DFU" }, { "MouseDFUName2", firmware }, { "NewFWVer", "1.03.00" }, { "ForDummy", "false" },
            };
        }

        /// <summary>
        /// Starts the program as Main does, with these settings.
        /// </summary>
        internal void Start(NameValueCollection settings)
        {
            Run(() => Program.Run(settings));
        }

        /// <summary>
        /// Shows one page alone; the settings are read as the start reads them.
        /// </summary>
        internal void Show(NameValueCollection settings, Func<Form> page)
        {
            Common.updateInfo = new UpdateInfo(settings);
            Common.NewFWVer = settings["NewFWVer"];
            Run(() => Application.Run(page()));
        }

        void Run(Action body)
        {
            ui = new Thread(() => body()) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Whether the UI thread, i.e. the program, has ended.
        /// </summary>
        internal bool Ended(int ms = 10000)
        {
            return ui.Join(ms);
        }

        internal static T Wait<T>(Func<T> probe, int ms = 30000)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(50))
            {
                T value = probe();
                if (!Equals(value, default(T)))
                    return value;
            }
            throw new TimeoutException("not reached: " + probe.Method.Name);
        }

        /// <summary>
        /// The page of that type once it is shown.
        /// </summary>
        internal static T Page<T>() where T : Form
        {
            return Wait(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));
        }

        internal static C Ctl<C>(Form page, string name) where C : Control
        {
            return (C)page.Controls.Find(name, true)[0];
        }

        internal static R On<R>(Control ctrl, Func<R> get)
        {
            return (R)ctrl.Invoke(get);
        }

        internal static string Text(Form page, string name)
        {
            Control ctrl = Ctl<Control>(page, name);
            return On(ctrl, () => ctrl.Text);
        }

        internal static bool Enabled(Form page, string name)
        {
            Control ctrl = Ctl<Control>(page, name);
            return On(ctrl, () => ctrl.Enabled);
        }

        internal static void Click(Form page, string button)
        {
            Button b = Ctl<Button>(page, button);
            page.Invoke((Action)b.PerformClick);
        }

        /// <summary>
        /// Calls one of the page's own private handlers on its UI thread.
        /// </summary>
        internal static void Call(Form page, string method, params object[] args)
        {
            var m = page.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            page.Invoke((Action)(() => m.Invoke(page, args)));
        }

        /// <summary>
        /// A value of the stand-in's state file, e.g. "version".
        /// </summary>
        internal string Get(string key)
        {
            return Regex.Match(File.ReadAllText(State), "(?m)^" + key + "=(.*)$").Groups[1].Value.Trim();
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                try
                {
                    f.Invoke((Action)(() => { Common.NextPage = PageIndex.Close; f.Close(); }));
                }
                catch (Exception)
                {
                }
            }
            ui?.Join(10000);
            Common.Service?.Dispose();
            Common.DfuService?.Dispose();
            Common.Service = Common.DfuService = null;
            Common.ResotreSleep();
        }
    }
}
