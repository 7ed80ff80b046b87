using System;
using System.Collections.Generic;
using System.Linq;

namespace IXSALIA.Journal.RGBW200SW.Utils
{
  /// <summary>
  /// Formats raw bytes for log messages.
  /// </summary>
  public static class ByteExtensions
  {
    /// <summary>
    /// Example: the bytes 86, 49 give "56-31".
    /// </summary>
    public static string ToHexString(this IEnumerable<byte> bytes)
    {
      return BitConverter.ToString(bytes.ToArray());
    }
  }
}
