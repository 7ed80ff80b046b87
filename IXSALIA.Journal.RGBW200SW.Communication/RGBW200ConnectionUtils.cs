using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using IXSALIA.Journal.RGBW200SW.Utils.COM;

namespace IXSALIA.Journal.RGBW200SW.Communication
{
  /// <summary>
  /// Fixed serial settings and device discovery for the device.
  /// </summary>
  public static class RGBW200ConnectionUtils
  {
    #region Connection parameters

    /// <summary>
    /// The vendor ID of the IXSALIA RGBW200 device.
    /// </summary>
    public const ushort VID = 0x18EF;

    /// <summary>
    /// The product ID of the IXSALIA RGBW200 device.
    /// </summary>
    public const ushort PID = 0xE02B;

    /// <summary>
    /// The baud rate of the IXSALIA RGBW200 device.
    /// </summary>
    public const int BaudRate = 115200;

    /// <summary>
    /// The used parity during the communication with the device.
    /// </summary>
    public const Parity DeviceParity = Parity.None;

    /// <summary>
    /// The used value of data bits during the communication with the device.
    /// </summary>
    public const int Databits = 8;

    /// <summary>
    /// The used number of stopbits during the communication with the device.
    /// </summary>
    public const StopBits DeviceStopBits = StopBits.One;

    /// <summary>
    /// The amount of milliseconds which represent the timeout for reading a byte from the device.
    /// </summary>
    public const int ReadTimeoutInMs = 25;

    /// <summary>
    /// The amount of milliseconds which represent the timeout for writing a byte to the device.
    /// </summary>
    public const int WriteTimeoutInMs = 10;

  #endregion

    #region General tuning parameters

    /// <summary>
    /// The wait that most commands use between writing and reading.
    /// </summary>
    public const int DefaultBreakBetweenWriteAndReadInMs = 100;

    #endregion

    public static IEnumerable<string> GetComPorts()
    {
      // Formats the IDs as four-digit uppercase hex, the form used in device IDs, so the substring
      // tests below can match.
      var vidText = String.Format(CultureInfo.InvariantCulture, "VID_{0:X4}", VID);
      var pidText = String.Format(CultureInfo.InvariantCulture, "PID_{0:X4}", PID);

      // query all available com devices
      var comPorts = new List<string>();
      foreach (var comPort in COMPortInfo.GetCOMPortsInfo())
      {
        var deviceID = comPort.DeviceID;
        // Both the vendor and the product ID must appear; matching only the vendor ID would also
        // include the vendor's other devices.
        if (!deviceID.Contains(vidText))
          continue;

        // if the PID does not match, then its another device
        if (!deviceID.Contains(pidText))
          continue;

        // found the device
        comPorts.Add(comPort.Name);
      }

      // Can be empty when no device is attached, or hold several ports when more than one device
      // is connected.
      return comPorts;
    }

    #region Timeouts for operations

    /// <summary>
    /// The longest gap allowed between received chunks while downloading records.
    /// </summary>
    public static readonly TimeSpan TimeoutForReceivingAnswerForReadingDataSets = TimeSpan.FromSeconds(3);

    #endregion
  }
}
