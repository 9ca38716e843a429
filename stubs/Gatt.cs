// Stand-in for the Windows Bluetooth LE GATT API: Windows.Devices.Bluetooth.GenericAttributeProfile
// (GattDeviceService, GattCharacteristic, GattValueChangedEventArgs and the status/option enums).
// The far side is the simulated device in Simulator.cs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;
using WindowsStub;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus
    {
        Success,
        Unreachable,
    }

    public enum GattWriteOption
    {
        WriteWithResponse,
        WriteWithoutResponse,
    }

    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None,
        Notify,
    }

    public sealed class GattValueChangedEventArgs
    {
        public GattValueChangedEventArgs(IBuffer characteristicValue)
        {
            CharacteristicValue = characteristicValue;
        }

        public IBuffer CharacteristicValue { get; }
    }

    // Refers to a device by its normal-mode address and to one of its services; it keeps working
    // whenever that device offers that service again, until it is disposed.
    public sealed class GattDeviceService : IDisposable
    {
        internal readonly string Address;
        internal readonly Guid Uuid;
        internal bool Disposed;

        internal GattDeviceService(string address, Guid uuid)
        {
            Address = address;
            Uuid = uuid;
        }

        public static string GetDeviceSelectorFromUuid(Guid serviceUuid)
        {
            return "System.DeviceInterface.Bluetooth.ServiceGuid:=\"" + serviceUuid.ToString("B") + "\"";
        }

        // Null when no device offers that service under that id now.
        public static Task<GattDeviceService> FromIdAsync(string deviceId)
        {
            return Task.FromResult(Simulator.FromId(deviceId));
        }

        // A new object for each call; empty when the service has no such characteristic.
        public IReadOnlyList<GattCharacteristic> GetCharacteristics(Guid characteristicUuid)
        {
            return Simulator.GetCharacteristics(this, characteristicUuid);
        }

        // Afterwards the service and its characteristics throw ObjectDisposedException and get no
        // more notifications.
        public void Dispose()
        {
            Simulator.Dispose(this);
        }
    }

    public sealed class GattCharacteristic
    {
        internal readonly GattDeviceService Service;
        internal readonly Guid Uuid;

        internal GattCharacteristic(GattDeviceService service, Guid uuid)
        {
            Service = service;
            Uuid = uuid;
        }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        internal void RaiseValueChanged(GattValueChangedEventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }

        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value)
        {
            return WriteValueAsync(value, GattWriteOption.WriteWithResponse);
        }

        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption)
        {
            return Later(() => Simulator.Write(this, ((ByteBuffer)value).Bytes));
        }

        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(
            GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            return Later(() => Simulator.WriteCccd(this, clientCharacteristicConfigurationDescriptorValue));
        }

        // A write completes later on a thread-pool thread, as over the air; one that can't reach the
        // device answers Unreachable only after the link's timeout.
        private static async Task<GattCommunicationStatus> Later(Func<GattCommunicationStatus> write)
        {
            GattCommunicationStatus status = await Task.Run(write);
            if (status == GattCommunicationStatus.Unreachable)
                await Task.Delay(1000);
            return status;
        }
    }
}
