using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXSALIA.Journal.RGBW200SW.Utils
{
  /// <summary>
  /// Reads and writes raw bytes on a stream, such as the base stream of a serial port.
  /// </summary>
  public static class StreamExtensions
  {
    /// <summary>
    /// Reads all bytes that arrive until a read times out (or the stream ends); returns them as a
    /// list, so the caller can enumerate the result several times.
    /// </summary>
    public static IEnumerable<byte> ReadAllBytes(this Stream stream)
    {
      var result = new List<byte>();
      var buffer = new byte[4096];
      while (true)
      {
        int readBytes;
        try
        {
          readBytes = stream.Read(buffer, 0, buffer.Length);
        }
        catch (TimeoutException)
        {
          break;
        }

        if (readBytes <= 0)
          break;

        result.AddRange(buffer.Take(readBytes));
      }
      return result;
    }

    public static void WriteBytes(this Stream stream, IEnumerable<byte> bytes)
    {
      var data = bytes.ToArray();
      stream.Write(data, 0, data.Length);
      stream.Flush();
    }
  }
}
