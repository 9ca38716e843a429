using System.Collections.Specialized;

namespace BLECustomerFWUNew
{
    /// <summary>
    /// The product this updater is built for, from the settings, and the firmware version read
    /// from the device.
    /// </summary>
    public class UpdateInfo
    {
        readonly string productName;
        readonly string dockPID;
        readonly string mousePID;
        readonly string mouseVID;
        string curMouseFWVer = "";
        int mouseSameVer;

        /// <summary>
        /// The Bluetooth name the device shows in update mode.
        /// </summary>
        public string MouseDFUName;

        /// <summary>
        /// The name of the firmware pair (MouseDFUName2.dat and .bin) in the program's folder.
        /// </summary>
        public string MouseDFUName2;

        /// <summary>
        /// PIDs and the VID are 4 hex digits, kept in upper case because the pages look for them
        /// in upper-cased device ids.
        /// </summary>
        public UpdateInfo(NameValueCollection settings)
        {
            productName = settings["ProductName"];
            dockPID = settings["DockPID"].ToUpper();
            mousePID = settings["MousePID"].ToUpper();
            mouseVID = settings["MouseVID"].ToUpper();
            MouseDFUName = settings["MouseDFUName"];
            MouseDFUName2 = settings["MouseDFUName2"];
        }

        public string GetProductName()
        {
            return productName;
        }

        public string GetDockPID()
        {
            return dockPID;
        }

        public string GetMousePID()
        {
            return mousePID;
        }

        public string GetMouseVID()
        {
            return mouseVID;
        }

        /// <summary>
        /// "" until the device has answered the version request.
        /// </summary>
        public string GetCurMouseFWVer()
        {
            return curMouseFWVer;
        }

        public void SetCurMouseFWVer(string ver)
        {
            curMouseFWVer = ver;
        }

        /// <summary>
        /// The device's version compared with the bundled one: negative when the device is older.
        /// </summary>
        public int GetMouseSameVer()
        {
            return mouseSameVer;
        }

        public void SetMouseSameVer(int same)
        {
            mouseSameVer = same;
        }
    }
}
