// Stand-in for LibUsbDotNet and the USB hardware (see README.md): the descriptors of a device
// on the bus; every device has one configuration with one interface and the endpoints 0x81 and
// 0x02.
using System;
using System.Collections.ObjectModel;
using LibUsbDotNet.LudnMonoLibUsb;

namespace LibUsbDotNet.Info
{
    public class UsbDeviceDescriptor
    {
        public short VendorID;
        public short ProductID;
    }

    public class UsbDeviceInfo
    {
        internal UsbDeviceInfo(StubDevice _device)
        {
            // Only vendor and product IDs are filled here, while LibUsbDotNet's descriptor holds
            // every field of the device descriptor.
            Descriptor = new UsbDeviceDescriptor { VendorID = _device.VendorID, ProductID = _device.ProductID };
            SerialString = _device.Serial;
        }

        public UsbDeviceDescriptor Descriptor { get; private set; }
        public string SerialString { get; private set; }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, "VendorID:0x" + ((ushort)Descriptor.VendorID).ToString("X4"),
                "ProductID:0x" + ((ushort)Descriptor.ProductID).ToString("X4"), "SerialString:" + SerialString);
        }
    }

    public class UsbConfigInfo
    {
        public ReadOnlyCollection<UsbInterfaceInfo> InterfaceInfoList { get; } =
            new ReadOnlyCollection<UsbInterfaceInfo>(new[] { new UsbInterfaceInfo() });

        public override string ToString()
        {
            // The configuration value is fixed at 1 here, while LibUsbDotNet reads it from the
            // configuration descriptor.
            return string.Join(Environment.NewLine, "ConfigurationValue:1", "InterfaceCount:" + InterfaceInfoList.Count);
        }
    }

    public class UsbInterfaceInfo
    {
        public ReadOnlyCollection<UsbEndpointInfo> EndpointInfoList { get; } =
            new ReadOnlyCollection<UsbEndpointInfo>(new[] { new UsbEndpointInfo(0x81), new UsbEndpointInfo(0x02) });

        public override string ToString()
        {
            return string.Join(Environment.NewLine, "InterfaceID:0", "EndpointCount:" + EndpointInfoList.Count);
        }
    }

    public class UsbEndpointInfo
    {
        private readonly byte endpointID;

        internal UsbEndpointInfo(byte _endpointID)
        {
            endpointID = _endpointID;
        }

        public override string ToString()
        {
            // The maximum packet size is fixed at 64 here, while LibUsbDotNet reports the endpoint
            // descriptor's value.
            return string.Join(Environment.NewLine, "EndpointID:0x" + endpointID.ToString("X2"),
                "Direction:" + ((endpointID & 0x80) != 0 ? "In" : "Out"), "MaxPacketSize:64");
        }
    }
}
