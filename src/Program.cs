/*
 * Prints a console dump of every USB device that can be opened, nested as device info,
 * configurations, interfaces and endpoints, then starts the Windows Forms message loop on the main
 * form and, once that form closes, shuts the USB library down. The dump runs first and closes each
 * device it opens.
 */
using System;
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
        [STAThread]
        static void Main()
        {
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
            Console.WriteLine("--------------------------------------------------------");
            foreach (UsbRegistry usbRegistry in UsbDevice.AllDevices)
            {
                UsbDevice usbDevice;
                // A device that fails to open is skipped with nothing printed, so the dump lists
                // only openable devices.
                if (!usbRegistry.Open(out usbDevice))
                {
                    continue;
                }
                Console.WriteLine(usbDevice.Info);
                // Each level prints its info object's ToString text before the levels nested under
                // it.
                foreach (UsbConfigInfo configInfo in usbDevice.Configs)
                {
                    Console.WriteLine(configInfo);
                    foreach (UsbInterfaceInfo interfaceInfo in configInfo.InterfaceInfoList)
                    {
                        Console.WriteLine(interfaceInfo);
                        foreach (UsbEndpointInfo endpointInfo in interfaceInfo.EndpointInfoList)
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
