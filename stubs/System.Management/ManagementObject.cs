// Stand-in for System.Management.ManagementObject (one WMI instance): a Win32_PnPEntity of the
// machine file, with its Name and PNPDeviceID.
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// One result of ManagementObjectSearcher.Get.
    /// </summary>
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>The property's value; throws for a property the class doesn't have.</summary>
        public object GetPropertyValue(string propertyName)
        {
            object value;
            if (propertyName == null || !properties.TryGetValue(propertyName, out value))
            {
                throw new ArgumentException("Not found: " + propertyName, nameof(propertyName));
            }
            return value;
        }
    }
}
