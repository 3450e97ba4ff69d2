/*
 * Wraps a USB device that answers 11-byte request frames: requests go out on endpoint 0x02 and
 * replies come back on 0x81. The constructor opens both endpoints and pings once. Every command
 * builds its frame, passes it through ProcessSimpleRequest, and then reads fields out of the
 * reply. All LED overloads end up in one private method, which encodes the state, LED number and
 * blink timings and then decodes the state and LED count the device reports.
 */
using System;
using System.Text;
using LibUsbDotNet.Main;

namespace SomeUsbDev
{
    public class SomeDev
    {
         public const ushort VID = 0xFFF0;
         public const ushort PID = 0x0001;
         public enum LedState
         {
             LedUnknown = 0,
             LedOff     = 1,
             LedOn      = 16,
             LedBlink   = 32
         }; 
        private LibUsbDotNet.UsbEndpointReader ep81Reader;
        private LibUsbDotNet.UsbEndpointWriter ep02Writer;
        private LibUsbDotNet.UsbDevice usbDevice = null;
        public LibUsbDotNet.UsbDevice SomeUsbDevice
        {
            get { return usbDevice; }
            set { usbDevice = value; }
        }


        public SomeDev(LibUsbDotNet.UsbDevice _someUsbDevice)
        {
            SomeUsbDevice = _someUsbDevice;

            // A null device leaves both endpoints unopened and skips the ping.
            if (SomeUsbDevice == null) return;

            ep81Reader = SomeUsbDevice.OpenEndpointReader(ReadEndpointID.Ep01);
            ep02Writer = SomeUsbDevice.OpenEndpointWriter(WriteEndpointID.Ep02);

            if (Ping()) 
            {
                System.Console.WriteLine("Ping ok!");
            } 
            else 
                System.Console.WriteLine("Ping failed...");
        }
        /// <summary>
        /// Each transfer has a 1000 ms timeout. The call succeeds only if both transfers report no
        /// error and each moves exactly as many bytes as the request holds, for example 11 out and
        /// 11 back, even though the answer buffer has room for 64.
        /// </summary>
        private bool ProcessSimpleRequest(byte[] _req, byte[] _ans)
        {
            int l, l_comm = _req.Length;

            // write request
            ErrorCode ec = ep02Writer.Write(_req, 1000, out l);
            if (ec != ErrorCode.None) return false;
            if (l != l_comm) return false;

            // read answer
            ec = ep81Reader.Read(_ans, 1000, out l);
            if (ec != ErrorCode.None) return false;
            if (l != l_comm) return false;

            return true;
        }

        /// <summary>
        /// Byte 2 stays zero here, which sets a ping apart from the LED command's 0x01. Bytes 3 to
        /// 10 carry the current tick count, and the device must echo all 11 bytes unchanged.
        /// </summary>
        public bool Ping()
        {

            // PING request
            byte[] comm = new byte[11];  
            // EP_0x81 buffer for inputs
            byte[] ans = new byte[64];

            // lock random part
            DateTime dt = DateTime.Now; long lrnd =dt.Ticks;
            // get 8 byte
            byte[] brnd = BitConverter.GetBytes(lrnd);
            // put it into request
            int i, ibrnd = brnd.Length > 8 ? 8: brnd.Length;
            // The highest index written is 7+3=10, the frame's last byte.
            for (i = 0; i < ibrnd; i++) comm[i+3] = brnd[i];

            int l_comm = comm.Length;

            // process request
            if (!ProcessSimpleRequest(comm, ans)) return false;

            // compare with input
            for (i = 0; i < l_comm; i++) if (comm[i]!=ans[i]) return false;
            return true;
        }
        public bool Led(ref LedState _ledstate)
        {
            // Blink is turned into On here because this overload has no blink timings and would
            // send zero ticks.
            if (_ledstate == LedState.LedBlink) _ledstate = LedState.LedOn;
            return Led(ref _ledstate, 0, 0, 0);
        }
        public bool Led(ref LedState _ledstate, int _ledNum)
        {
            if (_ledstate == LedState.LedBlink) _ledstate = LedState.LedOn;
            return Led(ref _ledstate, _ledNum, 0, 0);
        }
        public bool Led(ref LedState _ledstate, int _ledNum, int _blinkOnTicks, int _blinkOffTicks)
        {
            int k;

            return Led(ref _ledstate, _ledNum, out k, _blinkOnTicks, _blinkOffTicks);
        }
        /// <summary>
        /// Sends LED number 0xFF with state Unknown (0) and returns the LED count from reply byte
        /// 4.
        /// </summary>
        public bool Led(out int _ledCount)
        {
            LedState _ledstate = LedState.LedUnknown;

            return Led(ref _ledstate, 0xFF, out _ledCount, 0, 0);
        }

        private bool Led(ref LedState _ledstate, int _ledNum, out int _ledCount, int _blinkOnTicks, int _blinkOffTicks)
        {
            // LED request
            byte[] comm = { 00, 00, 0x01, 00, 00, 00, 00, 00, 00, 00, 00 };
            // EP_0x81 buffer for inputs
            byte[] ans = new byte[64];

            // The count is set before the transfer so that it is still defined when the request
            // fails.
            _ledCount = 0;

            // blink output
            comm[3] = (byte)_ledstate; 

            // led number
            comm[4] = (byte)_ledNum;

            // set blink-on
            comm[5] = (byte)(_blinkOnTicks % 0x100);
            // Low byte then high byte, so 300 ticks becomes 0x2C, 0x01.
            comm[6] = (byte)(_blinkOnTicks / 0x100);

            // set blink-off
            comm[7] = (byte)(_blinkOffTicks % 0x100);
            comm[8] = (byte)(_blinkOffTicks / 0x100);

            // process request
            if (!ProcessSimpleRequest(comm, ans)) return false;

            // get led state
            switch (ans[3])
            {
                // The reply uses the enum's own codes 1, 16 and 32; any other byte becomes
                // Unknown, and the caller's ref state is overwritten with this value.
                case 0x01: _ledstate = LedState.LedOff; break;
                case 0x10: _ledstate = LedState.LedOn; break;
                case 0x20: _ledstate = LedState.LedBlink; break;
                default: _ledstate = LedState.LedUnknown; break;
            }
            _ledCount = ans[4];

            return true;
 
        }

        /// <summary>
        /// Releases both endpoints, closes the device, and then forces a collection and waits for
        /// finalizers.
        /// </summary>
        public void Dispose()
        {
            ep81Reader.Dispose(); ep81Reader = null;
            ep02Writer.Dispose(); ep02Writer = null;
            SomeUsbDevice.Close();
            SomeUsbDevice = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
