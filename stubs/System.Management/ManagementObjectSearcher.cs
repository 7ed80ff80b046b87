// STAND-IN: this assembly stands in for WMI (System.Management), which throws
// PlatformNotSupportedException off Windows. It is referenced instead of the package when the build
// does not run on Windows. It answers "SELECT ... FROM <class> [WHERE <property> = '<value>']" with
// the instances that running stand-ins publish: one file per instance, of "property=value" lines, in
// the folder <temp>/wmi-stand-in/<class>. The stand-in device publishes its serial port there as a
// Win32_PnPEntity.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
  public class ManagementObjectSearcher : IDisposable
  {
    private static readonly Regex Query = new Regex(
      @"\bFROM\s+(?<class>\w+)(\s+WHERE\s+(?<property>\w+)\s*=\s*'(?<value>[^']*)')?\s*$", RegexOptions.IgnoreCase);

    private readonly string queryString;

    public ManagementObjectSearcher(string queryString)
    {
      this.queryString = queryString;
    }

    public ManagementObjectCollection Get()
    {
      var match = Query.Match(queryString);
      if (!match.Success)
        throw new ArgumentException("unsupported query: " + queryString);

      var folder = Path.Combine(Path.GetTempPath(), "wmi-stand-in", match.Groups["class"].Value);
      var instances = Directory.Exists(folder)
        ? Directory.GetFiles(folder).Select(ManagementBaseObject.Load).ToList()
        : new List<ManagementBaseObject>();
      if (match.Groups["property"].Success)
        instances = instances.Where(x => string.Equals(x[match.Groups["property"].Value] as string,
          match.Groups["value"].Value, StringComparison.OrdinalIgnoreCase)).ToList();
      return new ManagementObjectCollection(instances);
    }

    public void Dispose()
    {
    }
  }

  public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
  {
    private readonly IList<ManagementBaseObject> instances;

    internal ManagementObjectCollection(IList<ManagementBaseObject> instances)
    {
      this.instances = instances;
    }

    public IEnumerator<ManagementBaseObject> GetEnumerator()
    {
      return instances.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public void Dispose()
    {
    }
  }

  public class ManagementBaseObject
  {
    private readonly IDictionary<string, string> properties;

    private ManagementBaseObject(IDictionary<string, string> properties)
    {
      this.properties = properties;
    }

    /// <summary>
    /// The value of a property; null when the instance does not have it.
    /// </summary>
    public object this[string propertyName]
    {
      get
      {
        string value;
        return properties.TryGetValue(propertyName, out value) ? value : null;
      }
    }

    internal static ManagementBaseObject Load(string file)
    {
      return new ManagementBaseObject(System.IO.File.ReadAllLines(file)
        .Where(x => x.Contains("="))
        .ToDictionary(x => x.Substring(0, x.IndexOf('=')), x => x.Substring(x.IndexOf('=') + 1),
          StringComparer.OrdinalIgnoreCase));
    }
  }
}
