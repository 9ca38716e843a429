using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace BLECustomerFWUNew.Tests
{
    /// <summary>
    /// One run of the program, or one page of it, on the UI thread that all runs share, against a
    /// stand-in state file of its own.
    /// </summary>
    sealed class Host : IDisposable
    {
        internal static readonly string Stubs = Path.GetFullPath(Path.Combine(Common.appfolder, "../../../../stubs"));

        internal readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "blefwu-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// All runs share one UI thread, as the program has one: Mono posts the workers'
        /// completions to the first thread that showed a form.
        /// </summary>
        static readonly BlockingCollection<Action> runs = StartUIThread();

        readonly ManualResetEventSlim ended = new ManualResetEventSlim(true);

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
                state = With(state, value);
            File.WriteAllText(State, state);
            Environment.SetEnvironmentVariable("BLESTUB_STATE", State);
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(Stubs))
                Environment.SetEnvironmentVariable("PATH", Stubs + ":" + path);
        }

        static string With(string state, string value)
        {
            return Regex.Replace(state, "(?m)^" + value.Split('=')[0] + "=.*$", value);
        }

        /// <summary>
        /// Changes a value of the state file while the program runs, e.g. "radio=off".
        /// </summary>
        internal void Set(string value)
        {
            File.WriteAllText(State, With(File.ReadAllText(State), value));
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
            Program.ReadSettings(settings);
            Run(() => Application.Run(page()));
        }

        static BlockingCollection<Action> StartUIThread()
        {
            var queue = new BlockingCollection<Action>();
            Thread ui = new Thread(() =>
            {
                foreach (Action run in queue.GetConsumingEnumerable())
                    run();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            return queue;
        }

        /// <summary>
        /// Runs this on the UI thread, between two runs of the program.
        /// </summary>
        internal static T OnUI<T>(Func<T> get)
        {
            T value = default(T);
            using (var done = new ManualResetEventSlim())
            {
                runs.Add(() => { value = get(); done.Set(); });
                done.Wait();
            }
            return value;
        }

        void Run(Action body)
        {
            ended.Reset();
            runs.Add(() =>
            {
                try
                {
                    body();
                }
                finally
                {
                    ended.Set();
                }
            });
        }

        /// <summary>
        /// Whether the run, i.e. the program, has ended.
        /// </summary>
        internal bool Ended(int ms = 10000)
        {
            return ended.Wait(ms);
        }

        internal static T Wait<T>(Func<T> probe, int ms = 30000)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(50))
            {
                T value = probe();
                if (!Equals(value, default(T)))
                    return value;
            }
            throw new TimeoutException("not reached: " + probe.Method.Name + " open: " + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + f.Visible)));
        }

        /// <summary>
        /// Mono's flag that a form has raised Shown: it makes a form visible first and may run
        /// queued calls before Shown, where no user's click could come.
        /// </summary>
        static readonly FieldInfo shown = typeof(Form).GetField("shown_raised", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The page of that type once it is shown.
        /// </summary>
        internal static T Page<T>() where T : Form
        {
            return Wait(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (shown == null || (bool)shown.GetValue(f))));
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

        /// <summary>
        /// Clicks the button once it is enabled, as a user would.
        /// </summary>
        internal static void Click(Form page, string button)
        {
            Wait(() => Enabled(page, button));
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
            ended.Wait(10000);
            // A closed page's search for a device may still be in its last pass: let it end, so
            // that it does not connect to the next test's device.
            Thread.Sleep(300);
            Common.Service?.Dispose();
            Common.DfuService?.Dispose();
            Common.Service = Common.DfuService = null;
            Common.wrCharacteristic = Common.rdCharacteristic = Common.dfuctlCharacteristic = Common.dfupktCharacteristic = null;
            Common.RestoreSleep();
        }
    }
}
