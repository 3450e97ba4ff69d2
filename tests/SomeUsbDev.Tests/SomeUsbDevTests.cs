/*
 * Integration tests that drive the SomeUsbDev program's console dump, windows and device class
 * against a bus made of files. Each test instance creates its own temporary directory and names it
 * in LIBUSB_STUB_BUS. Plug then adds one key=value file per device, and Open picks a device by its
 * LocationInformation property and opens it. Dispose calls UsbDevice.Exit before deleting the
 * directory. The remaining helpers turn tab titles, control states and LED states into plain
 * arrays, so each assertion compares whole sequences.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Xunit;
using LedState = SomeUsbDev.SomeDev.LedState;

namespace SomeUsbDev.Tests
{
    // One class, so the tests run one at a time on the process-wide LIBUSB_STUB_BUS.
    public class SomeUsbDevTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" format gives 32 hex digits with no dashes, so every test instance gets a
        /// bus directory of its own and never sees device files left by another.
        /// </summary>
        private readonly string bus = Path.Combine(Path.GetTempPath(), "somebus-" + Guid.NewGuid().ToString("N"));

        public SomeUsbDevTests()
        {
            Directory.CreateDirectory(bus);
            // The variable is set in the constructor so the bus is in place before the test makes
            // its first UsbDevice call.
            Environment.SetEnvironmentVariable("LIBUSB_STUB_BUS", bus);
        }

        public void Dispose()
        {
            // Exit runs while the device files still exist. The recursive delete then removes any
            // device file the test left plugged.
            UsbDevice.Exit();
            Directory.Delete(bus, true);
        }

        // Writes the device file beside the bus, then moves it in whole, as a plug-in.
        private string Plug(string _serial, string _location, int _leds = 4, string _vid = "FFF0", string _more = "")
        {
            string path = Path.Combine(bus, _serial), temp = bus + "-" + _serial;
            // For example, Plug("SD0001", "USB1-Port1") writes vid=FFF0, pid=0001, serial=SD0001,
            // location=USB1-Port1 and leds=4. _more is appended as it stands, so it must end in
            // its own newline, as "access=denied\n" does.
            File.WriteAllText(temp, "vid=" + _vid + "\npid=0001\nserial=" + _serial + "\nlocation=" + _location + "\nleds=" + _leds + "\n" + _more);
            File.Move(temp, path);
            return path;
        }

        private static UsbDevice Open(string _location)
        {
            UsbDevice device;
            // Single throws unless exactly one listed device has this location, so every device in
            // a test needs a distinct location.
            UsbDevice.AllDevices.Single(r => (string)r.DeviceProperties["LocationInformation"] == _location).Open(out device);
            return device;
        }

        // The handles that the stand-in library holds open.
        private static int OpenHandles()
        {
            // This reads the private static field "opened" of UsbDevice by reflection and counts
            // every handle in the process, not just those of one test.
            return ((System.Collections.ICollection)typeof(UsbDevice).GetField("opened", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count;
        }

        private static T Find<T>(Control _parent, string _name) where T : Control
        {
            // The search covers all nested controls, and Single requires exactly one control with
            // that name.
            return (T)_parent.Controls.Find(_name, true).Single();
        }

        private static string[] TabNames(Form _form)
        {
            return Find<TabControl>(_form, "mainTabControl").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
        }

        private static LedState[] States(SomeDev _dev)
        {
            // LEDs 0 to 3 are queried in turn, and each query must succeed. LedUnknown is only the
            // start value, which the device's answer replaces.
            return Enumerable.Range(0, 4).Select(i =>
            {
                var state = LedState.LedUnknown;
                Assert.True(_dev.Led(ref state, i));
                return state;
            }).ToArray();
        }

        [Fact]
        public void StartupDumpPrintsEveryDeviceBetweenDashedLines()
        {
            Plug("SD0001", "USB1-Port1");
            Plug("MOUSE01", "USB1-Port2", 0, "046D");
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SomeUsbDev.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            string dump = "";
            using (Process program = Process.Start(start))
            {
                string line;
                int dashes = 0;
                // Only the lines between the first and second dashed lines are kept. Reading stops
                // at the second, so the test never waits for the program to finish.
                while (dashes < 2 && (line = program.StandardOutput.ReadLine()) != null)
                {
                    if (line.StartsWith("-----")) dashes++;
                    else if (dashes == 1) dump += line + "\n";
                }
                // The program may keep running after its dump, so it is killed rather than
                // awaited.
                if (!program.HasExited) program.Kill();
            }
            Assert.Contains("VendorID:0xFFF0\nProductID:0x0001\nSerialString:SD0001\n", dump);
            // The vendor 046D device is listed too, so the dump covers every device and not just
            // the program's own vendor.
            Assert.Contains("VendorID:0x046D\nProductID:0x0001\nSerialString:MOUSE01\n", dump);
            // 0x81 has the high bit set, marking an IN endpoint; 0x02 is an OUT endpoint.
            Assert.Contains("EndpointID:0x81", dump);
            Assert.Contains("EndpointID:0x02", dump);
        }

        [Fact]
        public void MainWindowHasOneTabPerGadgetNamedBySerial()
        {
            // An empty bus yields a single placeholder tab.
            using (var form = new SomeDevForm())
                Assert.Equal(new[] { "No devices connected" }, TabNames(form));

            Plug("SD0001", "USB1-Port1");
            Plug("SD0002", "USB1-Port2");
            Plug("MOUSE01", "USB1-Port3", 0, "046D");
            Plug("LOCKED1", "USB1-Port4", 0, "046D", "access=denied\n");
            // Only the two vendor FFF0 devices get tabs; the other vendor and the device with
            // access denied are left out. At startup each tab is titled by serial alone.
            using (var form = new SomeDevForm())
                Assert.Equal(new[] { "SD0001", "SD0002" }, TabNames(form));
        }

        [Fact]
        public void DevicePageShowsLocationLedsOfTheGadgetAndBlinkTimes()
        {
            // With leds=2, only the first two checkboxes are visible. Both blink times default to
            // 250.
            Plug("SD0001", "USB1-Port1", 2);
            using (var page = new SomeDevManageControl(Open("USB1-Port1"), "USB1-Port1"))
            {
                Assert.Equal("Loc: USB1-Port1", Find<Label>(page, "locationLabel").Text);
                Assert.Equal(new[] { true, true, false, false },
                    new[] { "led1checkbox", "led2checkbox", "led3checkbox", "led4checkbox" }.Select(n => Find<CheckBox>(page, n).Visible));
                Assert.Equal("250", Find<TextBox>(page, "onTimeTextBox").Text);
                Assert.Equal("250", Find<TextBox>(page, "offTimeTextBox").Text);
            }
        }

        [Fact]
        public void ButtonsSwitchTickedLightsAndLeaveUntickedOnes()
        {
            Plug("SD0001", "USB1-Port1");
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            using (var page = new SomeDevManageControl(Open("USB1-Port1"), "USB1-Port1"))
            {
                // All four LEDs light, so every checkbox starts ticked.
                Find<Button>(page, "onButton").PerformClick();
                Assert.Equal(new[] { LedState.LedOn, LedState.LedOn, LedState.LedOn, LedState.LedOn }, States(page.SampleSomeDev));

                Find<CheckBox>(page, "led3checkbox").Checked = false;
                Console.SetOut(printed);
                // The finally restores Console.Out even if the click throws, so later tests don't
                // write into the StringWriter.
                try { Find<Button>(page, "blinkButton").PerformClick(); }
                finally { Console.SetOut(console); }
                Assert.Equal(new[] { LedState.LedBlink, LedState.LedBlink, LedState.LedOn, LedState.LedBlink }, States(page.SampleSomeDev));
                // The printed LED number is one-based, so "LED 4" is index 3.
                Assert.Contains("LED 4 blink, on 250 off 250 ticks", printed.ToString());

                Find<Button>(page, "offButton").PerformClick();
                // Index 2 stays LedOn because its box is still unticked.
                Assert.Equal(new[] { LedState.LedOff, LedState.LedOff, LedState.LedOn, LedState.LedOff }, States(page.SampleSomeDev));
            }
        }

        // On a thread of its own, whose timers are this form's notifier's alone.
        [Fact]
        public void PluggingAndUnpluggingAddsAndRemovesTabs()
        {
            ExceptionDispatchInfo failure = null;
            // WinForms needs an STA thread. Any exception is captured there and rethrown on the
            // test thread with its original stack trace, so it fails the test instead of escaping
            // from a worker thread.
            var thread = new Thread(() =>
            {
                try
                {
                    // Mono starts a timer only on a thread that has its message queue already.
                    Application.DoEvents();
                    Plug("MOUSE01", "USB1-Port2", 0, "046D");
                    Plug("LOCKED1", "USB1-Port3", 0, "046D", "access=denied\n");
                    using (var form = new SomeDevForm())
                    {
                        form.Show();
                        string gadget = Plug("SD0002", "USB2-Port1");
                        // Pump gives the device notifier up to 5 s to react. If it times out, the
                        // Assert below reports the failure.
                        Pump(() => TabNames(form)[0] != "No devices connected");
                        // A device plugged in while the window is open is titled by serial and
                        // location.
                        Assert.Equal(new[] { "SD0002( USB2-Port1 )" }, TabNames(form));
                        // The new page shows, and a person's last click leaves the focus in it.
                        Button onButton = Find<Button>(form, "onButton");
                        Assert.True(onButton.Visible);
                        // Focus is placed inside the page, so the unplug below removes a page that
                        // holds the focus.
                        onButton.Select();

                        File.Delete(gadget);
                        Pump(() => TabNames(form)[0] == "No devices connected");
                        Assert.Equal(new[] { "No devices connected" }, TabNames(form));
                        // The events closed every device that they opened.
                        Assert.Equal(0, OpenHandles());
                    }
                }
                catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null) failure.Throw();
        }

        private static void Pump(Func<bool> _done)
        {
            // Pump returns as soon as the condition holds or 5000 ms have passed. It never throws
            // on timeout.
            var clock = Stopwatch.StartNew();
            while (!_done() && clock.ElapsedMilliseconds < 5000) Application.DoEvents();
        }

        [Fact]
        public void RequestsFollowTheGadgetsRules()
        {
            string gadget = Plug("SD0001", "USB1-Port1");
            var dev = new SomeDev(Open("USB1-Port1"));
            Assert.True(dev.Ping());

            // The overloads without timings send a blink as on.
            var state = LedState.LedBlink;
            // Index 1 is the second LED, which the States check below reads back.
            Assert.True(dev.Led(ref state, 1));
            Assert.Equal(LedState.LedOn, state);
            Assert.Equal(LedState.LedOn, States(dev)[1]);

            // The count query names no light.
            int count;
            state = LedState.LedUnknown;
            // 0xFF asks for the LED count rather than a state, so the state stays LedUnknown.
            Assert.True(dev.Led(ref state, 0xFF));
            Assert.Equal(LedState.LedUnknown, state);
            Assert.True(dev.Led(out count));
            Assert.Equal(4, count);

            File.Delete(gadget);
            // Once the file is gone, requests return false rather than throwing.
            Assert.False(dev.Ping());
            Assert.False(dev.Led(ref state, 0));
        }
    }
}
