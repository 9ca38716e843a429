using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.System.Display;

namespace BLECustomerFWUNew
{
    /// <summary>
    /// State and helpers shared by the pages.
    /// </summary>
    public static class Common
    {
        public static UpdateInfo updateInfo;

        /// <summary>
        /// The version of the bundled firmware, "M.mm.pp", from the settings.
        /// </summary>
        public static string NewFWVer;

        /// <summary>
        /// A dummy build shows a blank background and "(DUMMY)" in the titles.
        /// </summary>
        public static bool fordummy;

        public static PageIndex NextPage = PageIndex.WelcomePage;

        public static Color greendarktheme = Color.FromArgb(68, 214, 44);
        public static Color lightgray = Color.FromArgb(191, 191, 191);
        public static Color btnfontcolor = Color.White;

        /// <summary>
        /// The gap between the buttons and the bottom edge of a page, and between two buttons.
        /// </summary>
        public static int hspacebtnbottom = 40;
        public static int wspacebutton = 20;

        public static int MAX_RETRY = 3;
        public static int MSUnReach = 3;

        /// <summary>
        /// The device's own service in normal mode, and its write and read (notify)
        /// characteristics.
        /// </summary>
        public static Guid razerserviceguid = new Guid("3f6a0001-52c1-4b8e-9d7a-6e2f1c0b9a41");
        public static Guid razerwrCharacteristicguid = new Guid("3f6a0002-52c1-4b8e-9d7a-6e2f1c0b9a41");
        public static Guid razerrdCharacteristicguid = new Guid("3f6a0003-52c1-4b8e-9d7a-6e2f1c0b9a41");

        /// <summary>
        /// The Secure DFU service of the device in update mode, its control point and its packet
        /// characteristic.
        /// </summary>
        public static Guid dfumadisonserviceguid = new Guid("0000fe59-0000-1000-8000-00805f9b34fb");
        public static Guid dfuctlCharacteristicguid = new Guid("8ec90001-f315-4f60-9fb8-838830daea50");
        public static Guid dfupktCharacteristicguid = new Guid("8ec90002-f315-4f60-9fb8-838830daea50");

        public static GattDeviceService Service;
        public static GattCharacteristic wrCharacteristic;
        public static GattCharacteristic rdCharacteristic;
        public static GattDeviceService DfuService;
        public static GattCharacteristic dfuctlCharacteristic;
        public static GattCharacteristic dfupktCharacteristic;

        public static bool mouseconn;
        public static bool dfuconn;
        public static bool reconnect;
        public static bool DonglePass;
        public static bool MousePass;

        /// <summary>
        /// The Bluetooth name of the update-mode device last seen.
        /// </summary>
        public static string CurDFUName;

        static ulong dfumac;

        static DisplayRequest displayRequest;

        static string annepath;

        /// <summary>
        /// The address the device has in update mode.
        /// </summary>
        public static void SetDFUMac(ulong mac)
        {
            dfumac = mac;
        }

        public static ulong GetDFUMac()
        {
            return dfumac;
        }

        public static bool iswin8point1(DeviceInterface device)
        {
            return device.OSVersion.Major == 6 && device.OSVersion.Minor == 3;
        }

        /// <summary>
        /// The bundled firmware's version. It is the same whatever version the device has now.
        /// </summary>
        public static string GetNewFWVer(string curver)
        {
            return NewFWVer;
        }

        /// <summary>
        /// The program's folder.
        /// </summary>
        internal static readonly string appfolder = Path.GetDirectoryName(typeof(Common).Assembly.Location);

        /// <summary>
        /// The init packet and the firmware image: the MouseDFUName2 pair in the program's folder.
        /// </summary>
        public static string strinitpktname
        {
            get { return Path.Combine(appfolder, updateInfo.MouseDFUName2 + ".dat"); }
        }

        public static string strfwname
        {
            get { return Path.Combine(appfolder, updateInfo.MouseDFUName2 + ".bin"); }
        }

        public static string GetFWFileName(bool initpkt)
        {
            return initpkt ? strinitpktname : strfwname;
        }

        public static long GetInitPKTLen()
        {
            return new FileInfo(strinitpktname).Length;
        }

        public static long GetFWLen()
        {
            return new FileInfo(strfwname).Length;
        }

        /// <summary>
        /// Keeps the PC and its display awake while the updater runs (true), or lets them sleep
        /// again (false).
        /// </summary>
        public static void PreventSleep(bool prevent)
        {
            if (prevent && displayRequest == null)
            {
                displayRequest = new DisplayRequest();
                displayRequest.RequestActive();
            }
            else if (!prevent && displayRequest != null)
            {
                displayRequest.RequestRelease();
                displayRequest = null;
            }
        }

        public static void RestoreSleep()
        {
            PreventSleep(false);
        }

        /// <summary>
        /// Closes the running Anne app before the update, remembering where it was started from.
        /// </summary>
        public static void CloseAnne()
        {
            foreach (Process anne in Process.GetProcessesByName("Anne"))
            {
                try
                {
                    annepath = anne.MainModule.FileName;
                    anne.Kill();
                    anne.WaitForExit();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Starts again the Anne app that CloseAnne closed.
        /// </summary>
        public static void OpenAnne()
        {
            if (annepath != null)
            {
                Process.Start(annepath);
                annepath = null;
            }
        }

        delegate void CtrTextdelegate(Control ctrl, string text, Color color);

        /// <summary>
        /// The helpers below may be called from worker and notification threads: they change the
        /// control on the thread that created its form. A control that was never shown has no
        /// window of its own yet, so its form tells whether Invoke is required.
        /// </summary>
        static Control Owner(Control ctrl)
        {
            return ctrl.TopLevelControl ?? ctrl;
        }

        public static void SetCtrText(Control ctrl, string text, Color color)
        {
            if (Owner(ctrl).InvokeRequired)
            {
                Owner(ctrl).Invoke(new CtrTextdelegate(SetCtrText), new object[] { ctrl, text, color });
            }
            else
            {
                ctrl.Text = text;
                ctrl.ForeColor = color;
            }
        }

        delegate void CtrVisibledelegate(Control ctrl, bool visible);

        public static void SetControlVisiable(Control ctrl, bool visible)
        {
            if (Owner(ctrl).InvokeRequired)
            {
                Owner(ctrl).Invoke(new CtrVisibledelegate(SetControlVisiable), new object[] { ctrl, visible });
            }
            else
            {
                ctrl.Visible = visible;
            }
        }

        delegate void ProgressValuedelegate(CustomProgressBar.CustomProgressBar bar, int value);

        public static void SetProgressValue(CustomProgressBar.CustomProgressBar bar, int value)
        {
            if (Owner(bar).InvokeRequired)
            {
                Owner(bar).Invoke(new ProgressValuedelegate(SetProgressValue), new object[] { bar, value });
            }
            else
            {
                bar.Value = value;
            }
        }

        delegate void CloseFormdelegate(Form form);

        public static void CloseWinForm(Form form)
        {
            if (Owner(form).InvokeRequired)
            {
                Owner(form).Invoke(new CloseFormdelegate(CloseWinForm), new object[] { form });
            }
            else
            {
                form.Close();
            }
        }
    }
}
