// Stand-in for LibUsbDotNet and the USB hardware (see README.md): the bus's registry entries,
// error codes and endpoint numbers.
using System.Collections.Generic;
using LibUsbDotNet.LudnMonoLibUsb;

namespace LibUsbDotNet.Main
{
    public enum ErrorCode
    {
        None = 0,
        IoTimedOut,
        DeviceNotOpen
    }

    public enum ReadEndpointID : byte
    {
        Ep01 = 0x81
    }

    public enum WriteEndpointID : byte
    {
        Ep02 = 0x02
    }

    public class UsbRegDeviceList : List<UsbRegistry>
    {
    }

    public class UsbRegistry
    {
        private readonly string path;

        internal UsbRegistry(StubDevice _device)
        {
            path = _device.Path;
            DeviceProperties = new Dictionary<string, object> { { "LocationInformation", _device.Location } };
        }

        public Dictionary<string, object> DeviceProperties { get; private set; }

        /// <summary>
        /// A new open handle on the device, or false with null when its file has gone or its
        /// access is denied.
        /// </summary>
        public bool Open(out UsbDevice _usbDevice)
        {
            StubDevice device = StubDevice.Read(path);
            _usbDevice = device == null || device.Denied ? null : new UsbDevice(device);
            return _usbDevice != null;
        }
    }
}
