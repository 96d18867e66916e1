// Stand-in for System.Management (WMI): Mono has none, and its own assembly throws
// NotImplementedException. A query finds one object that describes this machine; every property
// read from it gives the machine's id from /etc/machine-id, or the host name where there is none.
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObject[] Get()
        {
            return new[] { new ManagementObject() };
        }
    }

    public class ManagementObject
    {
        public object this[string propertyName]
        {
            get
            {
                const string machineIdFile = "/etc/machine-id";
                return File.Exists(machineIdFile) ? File.ReadAllText(machineIdFile).Trim() : Environment.MachineName;
            }
        }
    }
}
