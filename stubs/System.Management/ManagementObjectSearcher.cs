// Stand-in for System.Management.ManagementObjectSearcher (WMI queries on Windows): evaluates
// "Select * from Win32_PnPEntity where <property> Like "<pattern>"" over the devices of the
// machine file named by the environment variable PSDR_MACHINE_FILE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    /// <summary>
    /// A WQL query over the machine file's present devices (Win32_PnPEntity: Name, PNPDeviceID).
    /// </summary>
    public class ManagementObjectSearcher
    {
        /// <summary>Environment variable holding the machine file's path.</summary>
        public const string MachineFileVariable = "PSDR_MACHINE_FILE";

        private static readonly Regex Wql = new Regex(
            "^\\s*select\\s+\\*\\s+from\\s+(?<class>\\w+)(\\s+where\\s+(?<property>\\w+)\\s+like\\s+(\"(?<pattern>[^\"]*)\"|'(?<pattern>[^']*)'))?\\s*$",
            RegexOptions.IgnoreCase);

        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// Runs the query: the present devices whose property matches the LIKE pattern (% any run,
        /// _ one character, case-insensitive). Throws for other queries and classes.
        /// </summary>
        public IEnumerable<ManagementObject> Get()
        {
            Match query = Wql.Match(queryString ?? string.Empty);
            if (!query.Success || !query.Groups["class"].Value.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Query not supported by the stand-in: " + queryString);
            }

            string path = Environment.GetEnvironmentVariable(MachineFileVariable);
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException(MachineFileVariable + " names no machine file.");
            }

            List<ManagementObject> entities = new List<ManagementObject>();
            JArray devices = JObject.Parse(File.ReadAllText(path))["devices"] as JArray ?? new JArray();
            foreach (JObject device in devices.OfType<JObject>())
            {
                JToken present = device["present"];
                if (present != null && present.Type == JTokenType.Boolean && !(bool)present)
                {
                    continue;
                }
                entities.Add(new ManagementObject(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    { "Name", (string)device["name"] },
                    { "PNPDeviceID", (string)device["instanceId"] },
                }));
            }

            if (!query.Groups["property"].Success)
            {
                return entities;
            }
            string property = query.Groups["property"].Value;
            Regex like = new Regex("^" + string.Concat(query.Groups["pattern"].Value.Select(LikeCharacter)) + "$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return entities.Where(e => like.IsMatch(e.GetPropertyValue(property) as string ?? string.Empty)).ToList();
        }

        /// <summary>One character of a LIKE pattern as a regular expression.</summary>
        private static string LikeCharacter(char c)
        {
            return c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString());
        }
    }
}
