// Stand-in for LibUsbDotNet and the USB hardware (see README.md): a device opened on the bus
// of LudnMonoLibUsb/StubBus.cs, and its endpoints.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LibUsbDotNet.Info;
using LibUsbDotNet.LudnMonoLibUsb;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    public class UsbDevice
    {
        private static readonly List<UsbDevice> opened = new List<UsbDevice>();
        private readonly StubDevice stub;
        private readonly Queue<byte[]> answers = new Queue<byte[]>();

        internal UsbDevice(StubDevice _stub)
        {
            stub = _stub;
            Info = new UsbDeviceInfo(_stub);
            Configs = new ReadOnlyCollection<UsbConfigInfo>(new[] { new UsbConfigInfo() });
            lock (opened) opened.Add(this);
        }

        /// <summary>
        /// The devices on the bus, listed anew at each call.
        /// </summary>
        public static UsbRegDeviceList AllDevices
        {
            get
            {
                var list = new UsbRegDeviceList();
                foreach (StubDevice device in StubDevice.Plugged()) list.Add(new UsbRegistry(device));
                return list;
            }
        }

        /// <summary>
        /// Closes every device still open.
        /// </summary>
        public static void Exit()
        {
            UsbDevice[] open;
            lock (opened) open = opened.ToArray();
            foreach (UsbDevice device in open) device.Close();
        }

        public UsbDeviceInfo Info { get; private set; }
        public ReadOnlyCollection<UsbConfigInfo> Configs { get; private set; }
        private bool IsOpen { get { lock (opened) return opened.Contains(this); } }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID _endpointID)
        {
            return new UsbEndpointReader(this, (byte)_endpointID);
        }

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID _endpointID)
        {
            return new UsbEndpointWriter(this, (byte)_endpointID);
        }

        public bool Close()
        {
            lock (opened) return opened.Remove(this);
        }

        // A write on 0x02 queues the gadget's answer, which the next read on 0x81 takes.
        internal ErrorCode Transfer(byte _endpoint, byte[] _buffer, out int _length)
        {
            _length = 0;
            if (!IsOpen) return ErrorCode.DeviceNotOpen;
            if (_endpoint == 0x02)
            {
                byte[] ans = StubGadget.Answer(stub, _buffer);
                if (ans == null) return ErrorCode.DeviceNotOpen;
                lock (answers) answers.Enqueue(ans);
                _length = _buffer.Length;
                return ErrorCode.None;
            }
            lock (answers)
            {
                if (_endpoint != 0x81 || answers.Count == 0) return ErrorCode.IoTimedOut;
                byte[] queued = answers.Dequeue();
                Array.Copy(queued, _buffer, Math.Min(queued.Length, _buffer.Length));
                _length = queued.Length;
            }
            return ErrorCode.None;
        }
    }

    public abstract class UsbEndpointBase : IDisposable
    {
        private UsbDevice device;
        private readonly byte endpoint;

        internal UsbEndpointBase(UsbDevice _device, byte _endpoint)
        {
            device = _device;
            endpoint = _endpoint;
        }

        protected ErrorCode Transfer(byte[] _buffer, out int _length)
        {
            _length = 0;
            return device == null ? ErrorCode.DeviceNotOpen : device.Transfer(endpoint, _buffer, out _length);
        }

        public void Dispose()
        {
            device = null;
        }
    }

    public class UsbEndpointReader : UsbEndpointBase
    {
        internal UsbEndpointReader(UsbDevice _device, byte _endpoint) : base(_device, _endpoint) { }

        /// <summary>
        /// The timeout is ignored: LibUsbDotNet waits up to that many milliseconds for data, while
        /// this returns at once, with IoTimedOut when no answer is queued.
        /// </summary>
        public ErrorCode Read(byte[] _buffer, int _timeout, out int _transferLength)
        {
            return Transfer(_buffer, out _transferLength);
        }
    }

    public class UsbEndpointWriter : UsbEndpointBase
    {
        internal UsbEndpointWriter(UsbDevice _device, byte _endpoint) : base(_device, _endpoint) { }

        /// <summary>
        /// The timeout is ignored, and the write finishes at once with the whole buffer counted as
        /// sent, while LibUsbDotNet waits on the device for up to that many milliseconds.
        /// </summary>
        public ErrorCode Write(byte[] _buffer, int _timeout, out int _transferLength)
        {
            return Transfer(_buffer, out _transferLength);
        }
    }
}
