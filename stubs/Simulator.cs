// Stand-in for the Windows Bluetooth LE API: the far side of it, i.e. the state file named by
// BLESTUB_STATE (adapter, radio, devices) and the simulated mouse that answers GATT writes, in its
// normal mode and in its Secure DFU update mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;

namespace WindowsStub
{
    // One [section] of the state file: its keys and where they stand in the file.
    internal sealed class Section
    {
        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { "displayrequest", "0" }, { "present", "1" }, { "radio", "on" }, { "le", "1" },
            { "name", "Ixtelin Orochi V2" }, { "vid", "1F3A" }, { "pid", "0095" },
            { "address", "C1A2B3C4D5E6" }, { "version", "1.02.00" }, { "dfuname", "OrochiV2_DFU" },
            { "mode", "normal" },
        };

        internal string Name;
        internal int Header = -1;
        internal int End;
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        internal readonly Dictionary<string, int> KeyLines = new Dictionary<string, int>();

        internal string Get(string key)
        {
            return Values.TryGetValue(key, out var value) ? value : Defaults[key];
        }
    }

    // The state file, read whole on every call and written whole after a change. Callers hold Lock.
    internal sealed class StateFile
    {
        internal static readonly object Lock = new object();

        private readonly List<string> lines;
        private List<Section> sections;

        private StateFile(List<string> lines)
        {
            this.lines = lines;
            Parse();
        }

        internal static string PathName =>
            Environment.GetEnvironmentVariable("BLESTUB_STATE") ?? throw new InvalidOperationException("BLESTUB_STATE is not set.");

        internal Section Host => First("host");

        internal Section Adapter => First("adapter");

        internal IEnumerable<Section> Devices => sections.Where(s => s.Name == "device");

        internal bool AdapterPresent => Adapter.Get("present") == "1";

        internal bool RadioOn => Adapter.Get("radio") == "on";

        internal static StateFile Load()
        {
            string path = PathName;
            return new StateFile(File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>());
        }

        internal static void AddDisplayRequests(int delta)
        {
            var state = Load();
            var host = state.Host;
            state.Set(host, "displayrequest", (int.Parse(host.Get("displayrequest")) + delta).ToString());
            state.Save();
        }

        private Section First(string name)
        {
            return sections.FirstOrDefault(s => s.Name == name) ?? new Section { Name = name };
        }

        private void Parse()
        {
            sections = new List<Section>();
            Section current = null;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new Section { Name = line.Substring(1, line.Length - 2).Trim().ToLowerInvariant(), Header = i, End = i + 1 };
                    sections.Add(current);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current == null || eq < 0)
                    continue;
                string key = line.Substring(0, eq).Trim().ToLowerInvariant();
                current.Values[key] = line.Substring(eq + 1).Trim();
                current.KeyLines[key] = i;
                current.End = i + 1;
            }
        }

        // Changes one key in place (comments and other lines stay), or adds it at the end of its section.
        internal void Set(Section section, string key, string value)
        {
            string line = key + "=" + value;
            section.Values[key] = value;
            if (section.KeyLines.TryGetValue(key, out int at))
            {
                lines[at] = line;
            }
            else if (section.Header < 0)
            {
                lines.Add("[" + section.Name + "]");
                section.Header = lines.Count - 1;
                lines.Add(line);
                section.KeyLines[key] = lines.Count - 1;
                section.End = lines.Count;
                sections.Add(section);
            }
            else
            {
                at = section.End;
                lines.Insert(at, line);
                foreach (var s in sections)
                {
                    if (s.Header >= at) s.Header++;
                    if (s.End >= at) s.End++;
                    foreach (var k in s.KeyLines.Keys.ToList())
                        if (s.KeyLines[k] >= at) s.KeyLines[k]++;
                }
                section.KeyLines[key] = at;
            }
        }

        internal void Save()
        {
            string path = PathName;
            string temp = path + ".tmp";
            File.WriteAllLines(temp, lines);
            if (File.Exists(path))
                File.Replace(temp, path, null);
            else
                File.Move(temp, path);
        }
    }

    internal static class Simulator
    {
        internal static readonly Guid OwnService = new Guid("3f6a0001-52c1-4b8e-9d7a-6e2f1c0b9a41");
        internal static readonly Guid OwnWrite = new Guid("3f6a0002-52c1-4b8e-9d7a-6e2f1c0b9a41");
        internal static readonly Guid OwnRead = new Guid("3f6a0003-52c1-4b8e-9d7a-6e2f1c0b9a41");
        internal static readonly Guid DfuService = new Guid("0000fe59-0000-1000-8000-00805f9b34fb");
        internal static readonly Guid DfuControl = new Guid("8ec90001-f315-4f60-9fb8-838830daea50");
        internal static readonly Guid DfuPacket = new Guid("8ec90002-f315-4f60-9fb8-838830daea50");

        private const string IdTail = "#8&2a1b3c4d&0&0001#{6e3bb679-4372-40c8-9eaa-4509df260cd8}";

        private static readonly byte[] GetVersion = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x81, 0x00, 0x00 };
        private static readonly byte[] GetAddress = { 0x00, 0x00, 0x00, 0x00, 0x01, 0x8D, 0x00, 0x00 };
        private static readonly byte[] EnterUpdate = { 0x00, 0x02, 0x00, 0x00, 0x01, 0x02, 0x00, 0x00 };

        // What a device keeps in memory, by normal-mode address.
        private sealed class Device
        {
            internal string Mode;
            internal readonly Dictionary<Guid, GattClientCharacteristicConfigurationDescriptorValue> Cccd =
                new Dictionary<Guid, GattClientCharacteristicConfigurationDescriptorValue>();
            internal readonly List<byte> Init = new List<byte>();
            internal readonly List<byte> Data = new List<byte>();
            internal int Type;       // current object: 0 none, 1 command (init packet), 2 data
            internal int Start;      // bytes of that type before the current object
            internal uint Size;      // size the current object was created with
            internal Task Notifications = Task.CompletedTask;
        }

        private static readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();
        private static readonly List<GattCharacteristic> live = new List<GattCharacteristic>();

        private static string Address(Section d) => d.Get("address").ToUpperInvariant();

        // The service a device offers in its current mode, or null.
        private static Guid? Offered(Section d)
        {
            switch (d.Get("mode"))
            {
                case "normal": return OwnService;
                case "dfu": return DfuService;
                default: return null;
            }
        }

        private static string IdOf(Section d, Guid service)
        {
            if (service == OwnService)
                return @"\\?\BTHLEDevice#" + OwnService.ToString("B") + "_Dev_VID&02" + d.Get("vid").ToUpperInvariant()
                    + "_PID&" + d.Get("pid").ToUpperInvariant() + "_REV&0001_" + Address(d) + IdTail;
            return @"\\?\BTHLEDevice#" + DfuService.ToString("B") + "_"
                + (Convert.ToUInt64(Address(d), 16) + 1).ToString("X12") + IdTail;
        }

        internal static List<DeviceInformation> FindAll(string selector)
        {
            // Only the 38-character GUID after the first '{' of the selector is used and the rest
            // of the filter is ignored, whereas DeviceInformation.FindAllAsync evaluates the whole
            // AQS selector string.
            var service = new Guid(selector.Substring(selector.IndexOf('{'), 38));
            var found = new List<DeviceInformation>();
            lock (StateFile.Lock)
            {
                var state = StateFile.Load();
                if (!state.AdapterPresent || !state.RadioOn)
                    return found;
                foreach (var d in state.Devices.Where(d => Offered(d) == service))
                    found.Add(new DeviceInformation(IdOf(d, service), d.Get(service == OwnService ? "name" : "dfuname")));
            }
            return found;
        }

        internal static GattDeviceService FromId(string id)
        {
            lock (StateFile.Lock)
            {
                var state = StateFile.Load();
                if (!state.AdapterPresent || !state.RadioOn)
                    return null;
                foreach (var d in state.Devices)
                {
                    var service = Offered(d);
                    if (service != null && string.Equals(IdOf(d, service.Value), id, StringComparison.OrdinalIgnoreCase))
                        return new GattDeviceService(Address(d), service.Value);
                }
                return null;
            }
        }

        internal static IReadOnlyList<GattCharacteristic> GetCharacteristics(GattDeviceService service, Guid uuid)
        {
            lock (StateFile.Lock)
            {
                ThrowIfDisposed(service);
                var found = new List<GattCharacteristic>();
                bool has = service.Uuid == OwnService ? uuid == OwnWrite || uuid == OwnRead : uuid == DfuControl || uuid == DfuPacket;
                if (has)
                {
                    var characteristic = new GattCharacteristic(service, uuid);
                    live.Add(characteristic);
                    found.Add(characteristic);
                }
                return found;
            }
        }

        internal static void Dispose(GattDeviceService service)
        {
            lock (StateFile.Lock)
            {
                service.Disposed = true;
                live.RemoveAll(c => c.Service == service);
            }
        }

        private static void ThrowIfDisposed(GattDeviceService service)
        {
            if (service.Disposed)
                throw new ObjectDisposedException("GattDeviceService", "The object has been closed.");
        }

        // The device section, if the service's device offers that service now.
        private static Section Reach(StateFile state, GattDeviceService service)
        {
            if (!state.AdapterPresent || !state.RadioOn)
                return null;
            var d = state.Devices.FirstOrDefault(x => Address(x) == service.Address);
            return d != null && Offered(d) == service.Uuid ? d : null;
        }

        // The device's memory; it starts afresh whenever the device has changed mode.
        private static Device Memory(Section d)
        {
            string address = Address(d), mode = d.Get("mode");
            if (!devices.TryGetValue(address, out var device))
                devices[address] = device = new Device { Mode = mode };
            if (device.Mode != mode)
            {
                device.Mode = mode;
                device.Cccd.Clear();
                device.Init.Clear();
                device.Data.Clear();
                device.Type = 0;
            }
            return device;
        }

        internal static GattCommunicationStatus WriteCccd(GattCharacteristic characteristic, GattClientCharacteristicConfigurationDescriptorValue value)
        {
            lock (StateFile.Lock)
            {
                ThrowIfDisposed(characteristic.Service);
                var d = Reach(StateFile.Load(), characteristic.Service);
                if (d == null)
                    return GattCommunicationStatus.Unreachable;
                Memory(d).Cccd[characteristic.Uuid] = value;
                return GattCommunicationStatus.Success;
            }
        }

        internal static GattCommunicationStatus Write(GattCharacteristic characteristic, byte[] value)
        {
            lock (StateFile.Lock)
            {
                ThrowIfDisposed(characteristic.Service);
                var state = StateFile.Load();
                var d = Reach(state, characteristic.Service);
                if (d == null)
                    return GattCommunicationStatus.Unreachable;
                var device = Memory(d);
                if (characteristic.Uuid == OwnWrite)
                    NormalCommand(state, d, device, value);
                else if (characteristic.Uuid == DfuControl)
                    ControlPoint(state, d, device, value);
                else if (characteristic.Uuid == DfuPacket && device.Type != 0)
                    Current(device).AddRange(value);
                return GattCommunicationStatus.Success;
            }
        }

        private static void NormalCommand(StateFile state, Section d, Device device, byte[] value)
        {
            if (value.SequenceEqual(GetVersion))
            {
                byte[] v = d.Get("version").Split('.').Select(p => (byte)int.Parse(p)).ToArray();
                Notify(d, device, OwnRead, new byte[] { v[0], v[1], v[2], 0, 0, 0, 0, 2 });
            }
            else if (value.SequenceEqual(GetAddress))
            {
                ulong a = Convert.ToUInt64(Address(d), 16);
                var answer = new byte[8];
                for (int i = 0; i < 6; i++)
                    answer[i] = (byte)(a >> (8 * (5 - i)));
                answer[7] = 2;
                Notify(d, device, OwnRead, answer);
            }
            else if (value.SequenceEqual(EnterUpdate))
            {
                state.Set(d, "mode", "dfu");
                state.Save();
                Memory(d);
            }
        }

        private static List<byte> Current(Device device) => device.Type == 1 ? device.Init : device.Data;

        // Secure DFU control point: 60, opcode, result, then the result's values.
        private static void ControlPoint(StateFile state, Section d, Device device, byte[] value)
        {
            if (value.Length == 0)
                return;
            var answer = new List<byte> { 0x60, value[0] };
            bool complete = false;
            switch (value[0])
            {
                case 0x06: // select
                    if (value.Length < 2 || (value[1] != 1 && value[1] != 2))
                    {
                        answer.Add(0x03);
                        break;
                    }
                    var bytes = value[1] == 1 ? device.Init : device.Data;
                    answer.Add(0x01);
                    AddUInt32(answer, value[1] == 1 ? 256u : 4096u);
                    AddUInt32(answer, (uint)bytes.Count);
                    AddUInt32(answer, Crc32(bytes));
                    break;
                case 0x01: // create
                    if (value.Length < 6 || (value[1] != 1 && value[1] != 2))
                    {
                        answer.Add(0x03);
                        break;
                    }
                    uint size = BitConverter.ToUInt32(value, 2);
                    if (size > (value[1] == 1 ? 256u : 4096u))
                    {
                        answer.Add(0x04);
                        break;
                    }
                    if (value[1] == 1)
                    {
                        device.Init.Clear();
                        device.Data.Clear();
                    }
                    device.Type = value[1];
                    device.Start = Current(device).Count;
                    device.Size = size;
                    answer.Add(0x01);
                    break;
                case 0x03: // calculate checksum
                    answer.Add(0x01);
                    AddUInt32(answer, (uint)Current(device).Count);
                    AddUInt32(answer, Crc32(Current(device)));
                    break;
                case 0x04: // execute
                    if (device.Type == 0 || Current(device).Count - device.Start != device.Size)
                    {
                        answer.Add(0x08);
                        break;
                    }
                    answer.Add(0x01);
                    complete = device.Type == 2 && device.Init.Count >= 7
                        && device.Data.Count >= BitConverter.ToUInt32(device.Init.ToArray(), 3);
                    break;
                default:
                    answer.Add(0x02);
                    break;
            }
            Notify(d, device, DfuControl, answer.ToArray());
            if (complete)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(StateFile.PathName));
                File.WriteAllBytes(Path.Combine(dir, "received.dat"), device.Init.ToArray());
                File.WriteAllBytes(Path.Combine(dir, "received.bin"), device.Data.ToArray());
                state.Set(d, "version", string.Format("{0}.{1:D2}.{2:D2}", device.Init[0], device.Init[1], device.Init[2]));
                state.Set(d, "mode", "normal");
                state.Save();
                Memory(d);
            }
        }

        private static void AddUInt32(List<byte> list, uint value)
        {
            list.AddRange(BitConverter.GetBytes(value));
        }

        // Standard (zlib) CRC-32.
        private static uint Crc32(IEnumerable<byte> bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        // Queues a notification if the characteristic's CCCD is Notify at the time of the write. It is
        // raised about 10 ms later on a thread-pool thread, after the device's earlier notifications,
        // on every live characteristic object of that device and characteristic.
        private static void Notify(Section d, Device device, Guid characteristic, byte[] value)
        {
            if (!device.Cccd.TryGetValue(characteristic, out var cccd) || cccd != GattClientCharacteristicConfigurationDescriptorValue.Notify)
                return;
            string address = Address(d);
            var args = new GattValueChangedEventArgs(new ByteBuffer(value));
            device.Notifications = device.Notifications
                .ContinueWith(_ => Task.Delay(10), TaskScheduler.Default).Unwrap()
                .ContinueWith(_ => Deliver(address, characteristic, args), TaskScheduler.Default);
        }

        private static void Deliver(string address, Guid characteristic, GattValueChangedEventArgs args)
        {
            GattCharacteristic[] targets;
            lock (StateFile.Lock)
                targets = live.Where(c => c.Service.Address == address && c.Uuid == characteristic).ToArray();
            foreach (var target in targets)
                target.RaiseValueChanged(args);
        }
    }
}
