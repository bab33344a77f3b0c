// Stand-in for Windows' WMI (System.Management), which Mono does not implement: only the members
// that UsbCdc calls. "Win32_SerialPort" lists this machine's COM ports, one object for each entry
// of the current folder named COM followed by digits (a link to a pty, made by the unit stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
        internal Dictionary<string, object> properties = new Dictionary<string, object>();

        public object GetPropertyValue(string propertyName)
        {
            object value;
            // A name missing from the dictionary gives null here, unlike System.Management, which
            // throws ManagementException for a property it cannot find.
            properties.TryGetValue(propertyName, out value);
            return value;
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementClass : ManagementObject
    {
        readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementBaseObject> list = new List<ManagementBaseObject>();
            // Any other class name gives an empty collection here instead of a WMI query.
            if (className == "Win32_SerialPort")
            {
                foreach (string entry in Directory.GetFileSystemEntries(Directory.GetCurrentDirectory()))
                {
                    string name = Path.GetFileName(entry);
                    if (Regex.IsMatch(name, "^COM[0-9]+$"))
                    {
                        ManagementObject port = new ManagementObject();
                        port.properties["DeviceID"] = name;
                        list.Add(port);
                    }
                }
            }
            return new ManagementObjectCollection(list);
        }
    }

    public class ManagementObjectCollection
    {
        readonly List<ManagementBaseObject> objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            this.objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(objects);
        }

        public class ManagementObjectEnumerator : IDisposable
        {
            readonly List<ManagementBaseObject> objects;
            int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> objects)
            {
                this.objects = objects;
            }

            public ManagementBaseObject Current
            {
                get { return objects[index]; }
            }

            public bool MoveNext()
            {
                return ++index < objects.Count;
            }

            public void Dispose()
            {
            }
        }
    }
}
