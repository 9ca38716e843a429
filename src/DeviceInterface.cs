using System;
using System.ServiceProcess;
using Windows.Devices.Bluetooth;
using Windows.Devices.Radios;

namespace BLECustomerFWUNew
{
    /// <summary>
    /// What the pages ask of the PC: its Bluetooth adapter, its services and its Windows version.
    /// </summary>
    public class DeviceInterface
    {
        /// <summary>
        /// The Windows version: 6.2 is Windows 8, 6.3 Windows 8.1, 10.0 Windows 10 and 11.
        /// </summary>
        public Version OSVersion = Environment.OSVersion.Version;

        /// <summary>
        /// Whether the PC has a Bluetooth adapter, whether its radio is on and whether it supports
        /// Bluetooth LE.
        /// </summary>
        public void haveBT(ref bool havebt, ref bool bton, ref bool supportble)
        {
            BluetoothAdapter adapter = BluetoothAdapter.GetDefaultAsync().GetAwaiter().GetResult();
            havebt = adapter != null;
            bton = false;
            supportble = false;
            if (adapter != null)
            {
                supportble = adapter.IsLowEnergySupported;
                bton = adapter.GetRadioAsync().GetAwaiter().GetResult().State == RadioState.On;
            }
        }

        /// <summary>
        /// Stops a Windows service if it runs. A service that is not installed, or a system
        /// without a service manager, leaves nothing to stop.
        /// </summary>
        public void StopSvc(string name)
        {
            try
            {
                using (ServiceController svc = new ServiceController(name))
                {
                    if (svc.Status == ServiceControllerStatus.Running)
                    {
                        svc.Stop();
                        svc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (NotImplementedException)
            {
            }
        }

        public bool IsWin8orGreater()
        {
            return OSVersion >= new Version(6, 2);
        }

        public bool IsWin10orGreater()
        {
            return OSVersion.Major >= 10;
        }
    }
}
