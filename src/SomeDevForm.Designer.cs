using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LibUsbDotNet;
using LibUsbDotNet.DeviceNotify;
using LibUsbDotNet.Info;
using LibUsbDotNet.LudnMonoLibUsb;
using LibUsbDotNet.Main;
using SomeUsbDev.Properties;

namespace SomeUsbDev
{
    partial class SomeDevForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private readonly IDictionary<string, SomeDevManageControl> knownDevices = new Dictionary<string, SomeDevManageControl>();
        private readonly TabPage emptyTabPage = new TabPage("No devices connected");

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                notifier.Enabled = false;
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainTabControl = new System.Windows.Forms.TabControl();
            this.SuspendLayout();
            // 
            // mainTabControl
            // 
            this.mainTabControl.Location = new System.Drawing.Point(12, 12);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SelectedIndex = 0;
            this.mainTabControl.Size = new System.Drawing.Size(380, 300);
            this.mainTabControl.TabIndex = 0;
            // 
            // SomeDevForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 324);
            this.Controls.Add(this.mainTabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "SomeDevForm";
            this.Text = "Sample Some Device Test by Velmeria v1.0.0";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl mainTabControl;
        private WindowsDeviceNotifier notifier;

        public SomeDevForm()
        {
            InitializeComponent();

            notifier = new WindowsDeviceNotifier();
            notifier.Enabled = true;
            notifier.OnDeviceNotify += deviceNotifier_OnDeviceNotify;

            mainTabControl.TabPages.Add(emptyTabPage);

            knownDevices = FindAllConnectedDevices();
        }

        /// <summary>
        /// Search all connected devices
        /// </summary>
        private IDictionary<string, SomeDevManageControl> FindAllConnectedDevices()
        {
            IDictionary<string, SomeDevManageControl> found = new Dictionary<string, SomeDevManageControl>();
            UsbRegDeviceList deviceList = UsbDevice.AllDevices;

            foreach (UsbRegistry registryDevice in deviceList)
            {
                UsbDevice device;

                if (!registryDevice.Open(out device)) continue;

                if ((ushort)device.Info.Descriptor.VendorID == SomeDev.VID &&
                    device.Info.Descriptor.ProductID == SomeDev.PID)
                {
                    var sampleDevice = new SomeDevManageControl(device,
                        registryDevice.DeviceProperties["LocationInformation"].ToString());
                    var alreadyConnectedTab = new TabPage(device.Info.SerialString);
                    alreadyConnectedTab.Controls.Add(sampleDevice);
                    mainTabControl.TabPages.Add(alreadyConnectedTab);
                    if (mainTabControl.TabPages.Contains(emptyTabPage))
                    {
                        mainTabControl.TabPages.Remove(emptyTabPage);
                    }
                    found.Add(registryDevice.DeviceProperties["LocationInformation"].ToString(), sampleDevice);
                    continue;
                }
                device.Close();
            }

            return found;
        }

        /// <summary>
        /// Find new connected device
        /// </summary>
        private void FindNewConnectedDevices()
        {
            UsbRegDeviceList deviceList = UsbDevice.AllDevices;
            foreach (UsbRegistry registryDevice in deviceList)
            {
                UsbDevice device;
                if (!registryDevice.Open(out device)) continue;
                if ((ushort)device.Info.Descriptor.VendorID == SomeDev.VID && device.Info.Descriptor.ProductID == SomeDev.PID)
                {
                    SomeDevManageControl deviceControl;
                    if (knownDevices.TryGetValue(registryDevice.DeviceProperties["LocationInformation"].ToString(), out deviceControl) == false)
                    {
                        var newDev = new SomeDevManageControl(device, registryDevice.DeviceProperties["LocationInformation"].ToString());
                        knownDevices.Add(registryDevice.DeviceProperties["LocationInformation"].ToString(), newDev);
                        var newDevTab = new TabPage(device.Info.SerialString + "( " + registryDevice.DeviceProperties["LocationInformation"] + " )");
                        newDevTab.Controls.Add(newDev);
                        // The empty page goes first: Mono leaves a new page blank when the
                        // selected page is removed after it is added.
                        if (mainTabControl.TabPages.Contains(emptyTabPage))
                        {
                            mainTabControl.TabPages.Remove(emptyTabPage);
                        }
                        mainTabControl.TabPages.Add(newDevTab);
                        continue;
                    }
                }
                device.Close();
            }
        }

        /// <summary>
        /// Find disconnected devices
        /// </summary>
        private void FindDisconnectedDevices()
        {
            var disconnectedDevices = new Dictionary<string, SomeDevManageControl>(knownDevices);
            UsbRegDeviceList deviceList = UsbDevice.AllDevices;
    
            foreach(UsbRegistry registryDevice in deviceList)
            {
                UsbDevice device;

                registryDevice.Open(out device);
                // A device that cannot be opened again stays by its location: its page may hold it.
                if (device == null || (ushort)device.Info.Descriptor.VendorID == SomeDev.VID && device.Info.Descriptor.ProductID == SomeDev.PID)
                {

                    SomeDevManageControl knownDeviceControl;
                    if (disconnectedDevices.TryGetValue(registryDevice.DeviceProperties["LocationInformation"].ToString(), out knownDeviceControl))
                    {
                        disconnectedDevices.Remove(registryDevice.DeviceProperties["LocationInformation"].ToString());
                    }
                }
                if (device != null) device.Close();
            }

            foreach (KeyValuePair<string, SomeDevManageControl> pair in disconnectedDevices)
            {
                knownDevices.Remove(pair.Key);
                SomeDevManageControl deviceControl = pair.Value;

                List<TabPage> tabPages = new List<TabPage>();
                foreach (TabPage tabPage in mainTabControl.TabPages)
                {
                    if (tabPage.Controls.Contains(deviceControl))
                    {
                        deviceControl.CloseAll();
                        tabPages.Add(tabPage);
                    }
                }
                foreach (TabPage tabPage in tabPages)
                {
                    // Mono's TabControl fails to remove a selected page that holds the focus.
                    ActiveControl = mainTabControl;
                    mainTabControl.TabPages.Remove(tabPage);
                }
                if (mainTabControl.TabPages.Count == 0)
                {
                    mainTabControl.TabPages.Add(emptyTabPage);
                }
            }
        }

        private void deviceNotifier_OnDeviceNotify(object _sender, DeviceNotifyEventArgs _e)
        {
            Console.WriteLine(@"Notify Event Received: {0}", _e.EventType);
            if (_e.EventType == EventType.DeviceArrival)
            {
                FindNewConnectedDevices();
            }

            FindDisconnectedDevices();

            Console.WriteLine(@"--- List of connected devices ---");
            foreach (var keyValuePair in knownDevices)
            {
                Console.WriteLine(@"Device: {0}", keyValuePair.Key);
            }
            Console.WriteLine(@"--- End ---");
        }
    }
}
