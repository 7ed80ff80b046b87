using System.Collections.Generic;
using System.Management;

namespace IXSALIA.Journal.RGBW200SW.Utils.COM
{
  /// <summary>
  /// A serial port from Windows' device list (WMI): its port name and the Plug and Play ID of the
  /// device behind it.
  /// </summary>
  public class COMPortInfo
  {
    /// <summary>
    /// All devices of the setup class "Ports" (COM and LPT ports).
    /// </summary>
    private const string PortsQuery =
      "SELECT Name, DeviceID FROM Win32_PnPEntity WHERE ClassGuid = '{4d36e978-e325-11ce-bfc1-08002be10318}'";

    /// <summary>
    /// The port name, e.g. COM3.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// The Plug and Play ID, e.g. USB\VID_18EF&amp;PID_E02B\...
    /// </summary>
    public string DeviceID { get; private set; }

    public static IEnumerable<COMPortInfo> GetCOMPortsInfo()
    {
      var ports = new List<COMPortInfo>();
      using (var searcher = new ManagementObjectSearcher(PortsQuery))
      using (var entities = searcher.Get())
      {
        foreach (ManagementBaseObject entity in entities)
        {
          // The port name ends the device name in parentheses: "USB Serial Device (COM3)".
          var name = entity["Name"] as string;
          var start = name == null ? -1 : name.LastIndexOf('(');
          if (start < 0 || !name.EndsWith(")"))
            continue;

          ports.Add(new COMPortInfo
          {
            Name = name.Substring(start + 1, name.Length - start - 2),
            DeviceID = entity["DeviceID"] as string ?? string.Empty
          });
        }
      }
      return ports;
    }
  }
}
