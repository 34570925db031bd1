// Stand-in for Windows' WMI (System.Management), which Mono does not implement. It answers the
// queries "SELECT a,b FROM Class [WHERE p='v' AND q='w']" from the instances listed in the text
// file named by the environment variable WMI_DATA: one instance a line, the class name, then
// Name=Value pairs separated by spaces; blank lines and lines starting with '#' are skipped.
// Names and values compare case-insensitively, as WMI's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class PropertyData
    {
        public string Name { get; internal set; }
        public object Value { get; internal set; }
    }

    public class ManagementObject
    {
        public List<PropertyData> Properties = new List<PropertyData>();

        public object this[string name]
        {
            get
            {
                PropertyData pd = Properties.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                return pd == null ? null : pd.Value;
            }
        }
    }

    public class ManagementObjectSearcher
    {
        string m_Query;

        public ManagementObjectSearcher(string query)
        {
            m_Query = query;
        }

        public List<ManagementObject> Get()
        {
            Match q = Regex.Match(m_Query, @"^\s*select\s+(.+?)\s+from\s+(\w+)(?:\s+where\s+(.+?))?\s*$", RegexOptions.IgnoreCase);
            if (!q.Success)
                throw new ArgumentException("Unsupported query: " + m_Query);
            List<string> selected = new List<string>();
            foreach (string s in q.Groups[1].Value.Split(','))
                selected.Add(s.Trim().ToLowerInvariant());
            MatchCollection conditions = Regex.Matches(q.Groups[3].Value, @"(\w+)\s*=\s*'([^']*)'");

            List<ManagementObject> found = new List<ManagementObject>();
            foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("WMI_DATA")))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#") || !string.Equals(words[0], q.Groups[2].Value, StringComparison.OrdinalIgnoreCase))
                    continue;

                ManagementObject obj = new ManagementObject();
                for (int i = 1; i < words.Length; i++)
                {
                    int eq = words[i].IndexOf('=');
                    obj.Properties.Add(new PropertyData { Name = words[i].Substring(0, eq), Value = words[i].Substring(eq + 1) });
                }

                bool meets = true;
                foreach (Match c in conditions)
                    meets &= string.Equals((string)obj[c.Groups[1].Value], c.Groups[2].Value, StringComparison.OrdinalIgnoreCase);
                if (!meets)
                    continue;

                obj.Properties = obj.Properties.FindAll(p => selected.Contains(p.Name.ToLowerInvariant()));
                found.Add(obj);
            }
            return found;
        }
    }
}
