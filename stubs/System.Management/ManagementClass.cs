// Stand-in for WMI (System.Management), which Mono does not implement. It holds only what SMSReg
// calls and answers Win32_NetworkAdapterConfiguration, with IPEnabled and MacAddress, from this
// machine's real network interfaces.
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            // Any other class path throws NotSupportedException in this stub, whereas WMI would
            // list that class's instances.
            if (path != "Win32_NetworkAdapterConfiguration")
            {
                throw new NotSupportedException("Only Win32_NetworkAdapterConfiguration is answered: " + path);
            }
            List<ManagementObject> adapters = new List<ManagementObject>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["IPEnabled"] = ni.OperationalStatus == OperationalStatus.Up
                    && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && ni.GetIPProperties().UnicastAddresses.Count > 0;
                properties["MacAddress"] = BitConverter.ToString(ni.GetPhysicalAddress().GetAddressBytes()).Replace('-', ':');
                adapters.Add(new ManagementObject(properties));
            }
            return new ManagementObjectCollection(adapters);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            // Lookup here is case-sensitive and throws KeyNotFoundException for an unknown name;
            // WMI matches property names regardless of case and throws ManagementException
            // instead.
            get { return properties[propertyName]; }
        }
    }
}
