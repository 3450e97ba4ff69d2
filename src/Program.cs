using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using LibUsbDotNet;
using LibUsbDotNet.Info;
using LibUsbDotNet.LudnMonoLibUsb;
using SomeUsbDev.Properties;
using LibUsbDotNet.Main;

namespace SomeUsbDev
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Writes descriptors to the console before the form exists, so the dump reflects
            // devices attached at startup only.
            UsbShow();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SomeDevForm());
            // Runs only after the main form closes, so the gadgets' pages hold their devices open
            // until this point; releasing the library here ends its use for the whole
            // process.
            UsbDevice.Exit();
        }

        static void UsbShow()
        {
            UsbRegDeviceList allDevices = UsbDevice.AllDevices;
            Console.WriteLine("--------------------------------------------------------");
            foreach (UsbRegistry usbRegistry in allDevices)
            {
                UsbDevice usbDevice;
                // Devices that cannot be opened are skipped, so this dump lists only openable
                // devices.
                bool open = usbRegistry.Open(out usbDevice);
                if (!open)
                {
                    continue;
                }
                Console.WriteLine(usbDevice.Info);
                foreach (UsbConfigInfo configInfo in usbDevice.Configs)
                {
                    Console.WriteLine(configInfo);
                    ReadOnlyCollection<UsbInterfaceInfo> interfaceInfoList = configInfo.InterfaceInfoList;
                    foreach (UsbInterfaceInfo interfaceInfo in interfaceInfoList)
                    {
                        Console.WriteLine(interfaceInfo);
                        ReadOnlyCollection<UsbEndpointInfo> endpointInfoList = interfaceInfo.EndpointInfoList;
                        foreach (UsbEndpointInfo endpointInfo in endpointInfoList)
                        {
                            Console.WriteLine(endpointInfo);
                        }
                    }
                }
                usbDevice.Close();
            }
            Console.WriteLine("--------------------------------------------------------");
        }
    }
}
