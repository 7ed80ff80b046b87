/*
 * Checks the refusals the device jobs rest on: a command without a connection throws IOException
 * and reports the disconnected state, a second Connect is rejected while the first connection
 * stays up, and DataSetReader rejects input whose first line is no data set title.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using IXSALIA.Journal.RGBW200SW.Communication;
using IXSALIA.Journal.RGBW200SW.Communication.Data;
using IXSALIA.Journal.RGBW200SW.Stubs;
using Xunit;

namespace IXSALIA.Journal.RGBW200SW.Tests
{
  /// <summary>
  /// The error paths that the device jobs rest on.
  /// </summary>
  public class ErrorPathTests
  {
    [Fact]
    public async Task ACommandWhileDisconnectedThrowsAndReportsDisconnected()
    {
      using (var rgbw200 = new RGBW200())
      {
        var states = new List<bool>();
        rgbw200.ConnectionStateChanged += (sender, args) => states.Add(args.IsConnected);

        // The single false state shows that the failed command also raises ConnectionStateChanged.
        await Assert.ThrowsAsync<IOException>(() => rgbw200.ReadFirmwareVersionAsync());

        Assert.Equal(new[] { false }, states);
      }
    }

    [Fact]
    public void ConnectingTwiceIsRefused()
    {
      using (var device = new RGBW200Device())
      using (var rgbw200 = new RGBW200())
      {
        rgbw200.Connect(device.PortName);

        Assert.Throws<InvalidOperationException>(() => rgbw200.Connect(device.PortName));
        // The refused second call leaves the first connection open.
        Assert.True(rgbw200.IsConnected);
      }
    }

    [Fact]
    public void DataSetReaderRefusesAFirstLineThatIsNoDataSetTitle()
    {
      var reader = new DataSetReader();

      Assert.Throws<InvalidOperationException>(() => reader.Read(Encoding.UTF8.GetBytes("R\nL No Data\n")));
    }
  }
}
