// Stand-in for Android's Bluetooth adapter (Mono.Android: Android.Bluetooth) and its paired devices,
// read from the environment variable BLUETOOTH_DEVICES: unset, the device has no adapter; "off",
// the adapter is off; else "Name=Address" pairs separated by ";" (empty: on, nothing paired).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Bluetooth
{
    public class BluetoothAdapter
    {
        public static BluetoothAdapter DefaultAdapter
        {
            get
            {
                var pares = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES");
                if (pares == null)
                {
                    return null;
                }
                return new BluetoothAdapter
                {
                    IsEnabled = pares != "off",
                    BondedDevices = pares == "off" ? new List<BluetoothDevice>() : pares.Split(';', StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split('=', 2)).Select(p => new BluetoothDevice(p[0], p.Length > 1 ? p[1] : "")).ToList()
                };
            }
        }

        public bool IsEnabled { get; private set; }
        public ICollection<BluetoothDevice> BondedDevices { get; private set; }
    }

    public class BluetoothDevice
    {
        internal BluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }
        public string Address { get; }
    }
}
