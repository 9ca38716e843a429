// Stand-in for the Windows device API: Windows.Devices.Enumeration (DeviceInformation,
// DeviceInformationCollection), Windows.Devices.Bluetooth.BluetoothAdapter and Windows.Devices.Radios.
// Everything is read from the state file at the time of the call.
using System.Collections.Generic;
using System.Threading.Tasks;
using WindowsStub;

namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformation
    {
        internal DeviceInformation(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }

        // The selector is one made by GattDeviceService.GetDeviceSelectorFromUuid.
        public static Task<DeviceInformationCollection> FindAllAsync(string selector)
        {
            return Task.FromResult(new DeviceInformationCollection(Simulator.FindAll(selector)));
        }
    }

    public sealed class DeviceInformationCollection
    {
        private readonly List<DeviceInformation> items;

        internal DeviceInformationCollection(List<DeviceInformation> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        public DeviceInformation this[int index] => items[index];
    }
}

namespace Windows.Devices.Bluetooth
{
    using Windows.Devices.Radios;

    public sealed class BluetoothAdapter
    {
        private BluetoothAdapter(bool le)
        {
            IsLowEnergySupported = le;
        }

        public bool IsLowEnergySupported { get; }

        // Null when the state file says present=0.
        public static Task<BluetoothAdapter> GetDefaultAsync()
        {
            lock (StateFile.Lock)
            {
                var state = StateFile.Load();
                if (!state.AdapterPresent)
                    return Task.FromResult<BluetoothAdapter>(null);
                return Task.FromResult(new BluetoothAdapter(state.Adapter.Get("le") == "1"));
            }
        }

        public Task<Radio> GetRadioAsync()
        {
            return Task.FromResult(new Radio());
        }
    }
}

namespace Windows.Devices.Radios
{
    public enum RadioState
    {
        Unknown,
        On,
        Off,
        Disabled,
    }

    public sealed class Radio
    {
        internal Radio()
        {
        }

        // Read from the state file each time it is asked.
        public RadioState State
        {
            get
            {
                string radio;
                lock (StateFile.Lock)
                    radio = StateFile.Load().Adapter.Get("radio");
                switch (radio)
                {
                    case "on": return RadioState.On;
                    case "off": return RadioState.Off;
                    case "disabled": return RadioState.Disabled;
                    default: return RadioState.Unknown;
                }
            }
        }
    }
}
