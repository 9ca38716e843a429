using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Windows.Forms;
using LocalizeT;

namespace BLECustomerFWUNew
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Run(ConfigurationManager.AppSettings);
        }

        /// <summary>
        /// Reads the product settings, then shows one page after another until a page leaves
        /// Close as the next one.
        /// </summary>
        internal static void Run(NameValueCollection settings)
        {
            ReadSettings(settings);
            CLocalize.getInstance();
            DeviceInterface device = new DeviceInterface();
            Common.NextPage = PageIndex.WelcomePage;
            while (Common.NextPage != PageIndex.Close)
            {
                Application.Run(CreatePage(Common.NextPage, device));
            }
        }

        internal static void ReadSettings(NameValueCollection settings)
        {
            Common.updateInfo = new UpdateInfo(settings);
            Common.NewFWVer = settings["NewFWVer"];
            Common.fordummy = bool.Parse(settings["ForDummy"]);
        }

        internal static Form CreatePage(PageIndex page, DeviceInterface device)
        {
            switch (page)
            {
                case PageIndex.WelcomePage:
                    // Each run, Start Again included, starts from a fresh check of the PC and
                    // without what an earlier run found.
                    bool havebt = false, bton = false, supportble = false;
                    device.haveBT(ref havebt, ref bton, ref supportble);
                    Common.DonglePass = false;
                    Common.MousePass = false;
                    Common.mouseconn = false;
                    Common.dfuconn = false;
                    Common.updateInfo.SetCurMouseFWVer("");
                    return new FormWelcome(device, device.IsWin8orGreater(), havebt, bton, supportble);
                // The dongle has no update page of its own here: the flow goes on to the device.
                case PageIndex.DongleUpdate:
                case PageIndex.ConectAtherisMS:
                    return new ConectAtherisMS(device);
                case PageIndex.AddDfuMS:
                case PageIndex.ConectDFUMS:
                case PageIndex.RemoveDFUMS:
                    return new AddDfuMS(device);
                case PageIndex.MouseUpdate:
                    return new MouseUpdate(device);
                default:
                    return new FormSummary();
            }
        }
    }
}
