// Stand-in for WMI (System.Management), which is a Windows service and does not exist on other machines.
// It holds only the members that 001 GetDriveLetter calls and answers from a device list in the text file that
// the environment variable WMI_DATA names (no file, or an unreadable one: no objects). Format of that file:
//   [Win32_Class]                     starts an object of that WMI class
//   Property=Value                    a property; the first one listed is the object's key
//   -> Win32_Class.Property='Value'   links (associates) the object with another one, both ways
// Empty lines and lines starting with # are skipped. The queries are evaluated against that list.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        internal string Klasse;
        internal string Schluessel;
        internal Dictionary<string, object> Eigenschaften = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // Every value here is the string read from the data file, whereas WMI returns typed
            // values such as numbers; an unknown name throws KeyNotFoundException here, where
            // System.Management throws ManagementException.
            get { return Eigenschaften[propertyName]; }
        }

        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            return new ManagementObjectCollection(Geraeteliste.Verbundene(this).Where(o => string.Equals(o.Klasse, relatedClass, StringComparison.OrdinalIgnoreCase)));
        }

        public override string ToString()
        {
            string wert = Eigenschaften[Schluessel].ToString().Replace("\\", "\\\\").Replace("\"", "\\\"");
            return "\\\\" + Environment.MachineName + "\\root\\cimv2:" + Klasse + "." + Schluessel + "=\"" + wert + "\"";
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> objekte;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objekte)
        {
            this.objekte = objekte.ToList();
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return objekte.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        /// <summary>
        /// Only "select * from Class" with at most one "where Property like '...'" clause is
        /// recognised, unlike WQL, which also takes property lists, other operators and combined
        /// conditions.
        /// </summary>
        private static readonly Regex Select = new Regex(@"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(\w+)\s+like\s+'((?:\\'|[^'])*)')?\s*$", RegexOptions.IgnoreCase);
        /// <summary>
        /// A WHERE clause after the closing brace, which WQL allows for associators queries, makes
        /// this pattern fail, so such a query ends in the exception below.
        /// </summary>
        private static readonly Regex Associators = new Regex(@"^\s*associators\s+of\s+\{(.*)\}\s*$", RegexOptions.IgnoreCase);

        private readonly string abfrage;

        public ManagementObjectSearcher(string queryString)
        {
            abfrage = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Select.Match(abfrage);
            if (m.Success)
            {
                IEnumerable<ManagementObject> treffer = Geraeteliste.Objekte.Where(o => string.Equals(o.Klasse, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                if (m.Groups[2].Success)
                {
                    string muster = "^" + Regex.Escape(m.Groups[3].Value.Replace("\\'", "'")).Replace("%", ".*").Replace("_", ".") + "$";
                    Regex like = new Regex(muster, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    treffer = treffer.Where(o => o.Eigenschaften.TryGetValue(m.Groups[2].Value, out object wert) && like.IsMatch(wert.ToString()));
                }
                return new ManagementObjectCollection(treffer);
            }
            m = Associators.Match(abfrage);
            if (m.Success)
            {
                ManagementObject objekt = Geraeteliste.Suchen(m.Groups[1].Value);
                return new ManagementObjectCollection(objekt == null ? Enumerable.Empty<ManagementObject>() : Geraeteliste.Verbundene(objekt));
            }
            // System.Management reports an invalid query with ManagementException, not with
            // NotSupportedException.
            throw new NotSupportedException("Invalid query: " + abfrage);
        }
    }

    internal static class Geraeteliste
    {
        private static readonly Regex Pfad = new Regex(@"^\s*(\w+)\.(\w+)\s*=\s*'((?:\\'|[^'])*)'\s*$");

        internal static readonly List<ManagementObject> Objekte = new List<ManagementObject>();
        private static readonly List<(ManagementObject, ManagementObject)> Verbindungen = new List<(ManagementObject, ManagementObject)>();

        static Geraeteliste()
        {
            string[] zeilen;
            try
            {
                zeilen = File.ReadAllLines(Environment.GetEnvironmentVariable("WMI_DATA") ?? "");
            }
            catch (Exception)
            {
                return;
            }
            var links = new List<(ManagementObject, string)>();
            ManagementObject aktuell = null;
            foreach (string roh in zeilen)
            {
                string zeile = roh.Trim();
                if (zeile.Length == 0 || zeile.StartsWith("#"))
                {
                    continue;
                }
                if (zeile.StartsWith("[") && zeile.EndsWith("]"))
                {
                    aktuell = new ManagementObject { Klasse = zeile.Substring(1, zeile.Length - 2).Trim() };
                    Objekte.Add(aktuell);
                }
                else if (aktuell != null && zeile.StartsWith("->"))
                {
                    links.Add((aktuell, zeile.Substring(2)));
                }
                else if (aktuell != null && zeile.Contains("="))
                {
                    string name = zeile.Substring(0, zeile.IndexOf('=')).Trim();
                    aktuell.Schluessel = aktuell.Schluessel ?? name;
                    aktuell.Eigenschaften[name] = zeile.Substring(zeile.IndexOf('=') + 1).Trim();
                }
            }
            foreach (var (objekt, pfad) in links)
            {
                ManagementObject ziel = Suchen(pfad);
                if (ziel != null)
                {
                    Verbindungen.Add((objekt, ziel));
                }
            }
        }

        // Das Objekt zu einem Pfad der Form Klasse.Eigenschaft='Wert'.
        internal static ManagementObject Suchen(string pfad)
        {
            Match m = Pfad.Match(pfad);
            if (!m.Success)
            {
                return null;
            }
            string wert = m.Groups[3].Value.Replace("\\'", "'");
            return Objekte.FirstOrDefault(o => string.Equals(o.Klasse, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase)
                && o.Eigenschaften.TryGetValue(m.Groups[2].Value, out object w) && string.Equals(w.ToString(), wert, StringComparison.OrdinalIgnoreCase));
        }

        // Alle mit dem Objekt verbundenen Objekte, in der Reihenfolge der Datei.
        internal static IEnumerable<ManagementObject> Verbundene(ManagementObject objekt)
        {
            return Objekte.Where(o => o != objekt && Verbindungen.Any(v => (v.Item1 == objekt && v.Item2 == o) || (v.Item1 == o && v.Item2 == objekt)));
        }
    }
}
