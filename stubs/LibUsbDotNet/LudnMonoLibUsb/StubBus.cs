// Stand-in for LibUsbDotNet and the USB hardware (see README.md): the bus is the folder that
// LIBUSB_STUB_BUS names, each file in it one plugged device, and StubGadget is the gadget's
// firmware.
using System;
using System.Collections.Generic;
using System.IO;

namespace LibUsbDotNet.LudnMonoLibUsb
{
    /// <summary>
    /// One device file on the bus, lines vid=FFF0, pid=0001 (hex), serial=, location=, leds=N,
    /// and access=denied for a device that this user may not open.
    /// </summary>
    public class StubDevice
    {
        public string Path;
        public short VendorID;
        public short ProductID;
        public string Serial = "";
        public string Location = "";
        public int Leds;
        public bool Denied;

        /// <summary>
        /// The devices plugged now; none when LIBUSB_STUB_BUS is unset.
        /// </summary>
        public static List<StubDevice> Plugged()
        {
            var plugged = new List<StubDevice>();
            string bus = Environment.GetEnvironmentVariable("LIBUSB_STUB_BUS");
            if (string.IsNullOrEmpty(bus) || !Directory.Exists(bus)) return plugged;
            string[] paths = Directory.GetFiles(bus);
            Array.Sort(paths, StringComparer.Ordinal);
            foreach (string path in paths)
            {
                StubDevice device = Read(path);
                if (device != null) plugged.Add(device);
            }
            return plugged;
        }

        /// <summary>
        /// Null when the file has gone, or is still empty while it is being copied in.
        /// </summary>
        public static StubDevice Read(string _path)
        {
            string[] lines;
            try { lines = File.ReadAllLines(_path); }
            catch (IOException) { return null; }
            if (lines.Length == 0) return null;

            var device = new StubDevice { Path = _path };
            foreach (string line in lines)
            {
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string value = line.Substring(eq + 1).Trim();
                switch (line.Substring(0, eq).Trim())
                {
                    case "vid": device.VendorID = (short)Convert.ToUInt16(value, 16); break;
                    case "pid": device.ProductID = (short)Convert.ToUInt16(value, 16); break;
                    case "serial": device.Serial = value; break;
                    case "location": device.Location = value; break;
                    case "leds": device.Leds = int.Parse(value); break;
                    case "access": device.Denied = value == "denied"; break;
                }
            }
            return device;
        }
    }

    /// <summary>
    /// The gadget's firmware: answers an 11-byte request, byte 2 = 0x00 echo, 0x01 light.
    /// </summary>
    public static class StubGadget
    {
        // Light states of each plugged file, keyed by its path and write time, so a file that is
        // removed and copied in again starts with its lights off.
        private static readonly Dictionary<string, byte[]> lights = new Dictionary<string, byte[]>();

        /// <summary>
        /// The answer to a request, or null when the device's file has gone.
        /// </summary>
        public static byte[] Answer(StubDevice _device, byte[] _req)
        {
            if (_req.Length != 11 || !File.Exists(_device.Path)) return null;
            byte[] ans = (byte[])_req.Clone();
            if (_req[2] != 0x01) return ans;

            byte[] states;
            string key = _device.Path + "|" + File.GetLastWriteTimeUtc(_device.Path).Ticks;
            lock (lights)
            {
                if (!lights.TryGetValue(key, out states))
                {
                    states = new byte[_device.Leds];
                    for (int i = 0; i < states.Length; i++) states[i] = 0x01;
                    lights[key] = states;
                }
            }

            int led = _req[4];
            byte state = _req[3];
            if (led < states.Length && (state == 0x01 || state == 0x10 || state == 0x20))
            {
                states[led] = state;
                Console.WriteLine("Gadget {0}: LED {1} {2}", _device.Serial, led + 1,
                    state == 0x01 ? "off" : state == 0x10 ? "on" : string.Format(
                        "blink, on {0} off {1} ticks", _req[5] + _req[6] * 0x100, _req[7] + _req[8] * 0x100));
            }
            ans[3] = led < states.Length ? states[led] : (byte)0;
            ans[4] = (byte)states.Length;
            return ans;
        }
    }
}
