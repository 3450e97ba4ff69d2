// Stand-in for LibUsbDotNet and the USB hardware (see README.md): watches the bus folder with a
// Windows Forms timer, so the events come on the UI thread.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LibUsbDotNet.LudnMonoLibUsb;

namespace LibUsbDotNet.DeviceNotify
{
    public enum EventType
    {
        DeviceArrival,
        DeviceRemoveComplete
    }

    public class DeviceNotifyEventArgs : EventArgs
    {
        internal DeviceNotifyEventArgs(EventType _eventType)
        {
            EventType = _eventType;
        }

        /// <summary>
        /// Only the event type is carried here, while LibUsbDotNet's arguments also carry the
        /// device type and the changed device's details.
        /// </summary>
        public EventType EventType { get; private set; }
    }

    public class WindowsDeviceNotifier
    {
        private readonly Timer timer = new Timer { Interval = 200 };
        private HashSet<string> plugged = new HashSet<string>();

        public event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify;

        public WindowsDeviceNotifier()
        {
            timer.Tick += TimerTick;
        }

        public bool Enabled
        {
            get { return timer.Enabled; }
            set
            {
                if (value && !timer.Enabled) plugged = Plugged();
                timer.Enabled = value;
            }
        }

        private static HashSet<string> Plugged()
        {
            var paths = new HashSet<string>();
            foreach (StubDevice device in StubDevice.Plugged()) paths.Add(device.Path);
            return paths;
        }

        private void TimerTick(object _sender, EventArgs _e)
        {
            HashSet<string> was = plugged;
            plugged = Plugged();
            foreach (string path in plugged)
                if (!was.Contains(path)) Raise(EventType.DeviceArrival);
            foreach (string path in was)
                if (!plugged.Contains(path)) Raise(EventType.DeviceRemoveComplete);
        }

        private void Raise(EventType _eventType)
        {
            EventHandler<DeviceNotifyEventArgs> handler = OnDeviceNotify;
            if (handler != null) handler(this, new DeviceNotifyEventArgs(_eventType));
        }
    }
}
