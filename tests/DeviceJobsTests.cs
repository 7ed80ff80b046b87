/*
 * Drives the RGBW200 client against an RGBW200Device on its port. Each test seeds the device with
 * data sets, a firmware version or a mode, then connects the client. It runs one job and checks
 * both what the client returns and what the device recorded. Every job except port listing needs
 * Connect first, and the firmware update also needs StartBootloaderAsync before FirmwareUpdater
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IXSALIA.Journal.RGBW200SW.Communication;
using IXSALIA.Journal.RGBW200SW.Communication.Data;
using IXSALIA.Journal.RGBW200SW.Communication.FirmwareUpdate;
using IXSALIA.Journal.RGBW200SW.Stubs;
using Xunit;

namespace IXSALIA.Journal.RGBW200SW.Tests
{
  /// <summary>
  /// The device library's jobs, run against the stand-in device on a pseudo-terminal.
  /// </summary>
  public class DeviceJobsTests : IDisposable
  {
    /// <summary>
    /// Shared start time of the recorded data sets; the CSV test expects it as the de-DE timestamp
    /// of each first row and, one interval of 60 s later, of the second row.
    /// </summary>
    private static readonly DateTime Start = new DateTime(2024, 3, 5, 14, 30, 15);

    private readonly RGBW200Device device = new RGBW200Device();
    private readonly RGBW200 rgbw200 = new RGBW200();

    /// <summary>
    /// xUnit builds a new instance for every test and disposes it afterwards, so each test has its
    /// own device port and client; the client is closed before the device.
    /// </summary>
    public void Dispose()
    {
      rgbw200.Dispose();
      device.Dispose();
    }

    [Fact]
    public async Task ListsTheDevicesPortButNotThePortOfAnotherProduct()
    {
      // Exists only while the ports are listed, to show that GetComPorts leaves its port out.
      using (var otherProduct = new RGBW200Device(0xE02C))
      {
        var ports = RGBW200ConnectionUtils.GetComPorts().ToList();

        Assert.Contains(device.PortName, ports);
        Assert.DoesNotContain(otherProduct.PortName, ports);
      }
      // Connecting and reading the version shows that the listed port is usable.
      rgbw200.Connect(device.PortName);
      Assert.Equal(device.FirmwareVersion, await rgbw200.ReadFirmwareVersionAsync());
    }

    [Fact]
    public async Task ConnectAndDisconnectReportTheStateAndAPortCanBeOpenedAgain()
    {
      var states = new List<bool>();
      // The expected true, false, true shows one event per transition and that the same port opens
      // again after Disconnect.
      rgbw200.ConnectionStateChanged += (sender, args) => states.Add(args.IsConnected);

      rgbw200.Connect(device.PortName);
      Assert.True(rgbw200.IsConnected);
      rgbw200.Disconnect();
      Assert.False(rgbw200.IsConnected);
      rgbw200.Connect(device.PortName);

      Assert.Equal(new[] { true, false, true }, states);
      Assert.Equal(device.FirmwareVersion, await rgbw200.ReadFirmwareVersionAsync());
    }

    [Fact]
    public async Task ReadsTheFirmwareVersion()
    {
      device.FirmwareVersion = "2.3.17";
      rgbw200.Connect(device.PortName);

      Assert.Equal("2.3.17", await rgbw200.ReadFirmwareVersionAsync());
    }

    [Fact]
    public async Task CountsTheStoredMeasurementLines()
    {
      // The null entry counts as a stored line: two lines here plus one below give the expected 3.
      device.RecordDataSet(Start, 60, 3, Line(1), null);
      device.RecordDataSet(Start, 1, 0, Line(2));
      rgbw200.Connect(device.PortName);

      Assert.Equal(3, await rgbw200.GetAmountOfDataTuplesAsync());
    }

    [Fact]
    public async Task ResetMeasureDataDeletesTheStoredData()
    {
      device.RecordDataSet(Start, 60, 3, Line(1), Line(2));
      rgbw200.Connect(device.PortName);

      await rgbw200.ResetMeasureDataAsync();

      Assert.Equal(0, device.AmountOfMeasurementLines);
      Assert.Equal(0, await rgbw200.GetAmountOfDataTuplesAsync());
    }

    [Fact]
    public async Task PerformsAFactoryReset()
    {
      rgbw200.Connect(device.PortName);

      await rgbw200.PerformFactoryResetAsync();

      Assert.Equal(1, device.FactoryResets);
    }

    [Fact]
    public async Task StartsTheBootloader()
    {
      rgbw200.Connect(device.PortName);

      await rgbw200.StartBootloaderAsync();

      Assert.True(device.IsInBootloader);
    }

    [Fact]
    public async Task ReadsTwoDataSetsWithProgress()
    {
      device.RecordDataSet(Start, 60, 3, new Measurement(120, 80, 40, 200, 5600, 312.5), null);
      device.RecordDataSet(new DateTime(2025, 12, 31, 23, 59, 58), 1, 5, Line(1), Line(2), Line(3));
      rgbw200.Connect(device.PortName);
      var progress = new List<double>();
      rgbw200.ReadDataSetProgressChanged += (sender, args) => progress.Add(args.Progress);

      var dataSets = (await rgbw200.ReadDataSetsAsync()).ToList();

      // Data sets come back numbered from 0 in the order they were recorded.
      Assert.Equal(new[] { 0, 1 }, dataSets.Select(x => x.Number));
      Assert.Equal(Start, dataSets[0].StartTime);
      Assert.Equal(60, dataSets[0].IntervalTimeInSeconds);
      // The third RecordDataSet argument sets the averaging time: 0, 3 and 5 give 40, 320 and 1280
      // ms, which is 40 ms doubled once per step.
      Assert.Equal(320, dataSets[0].AveragingTimeInMs);
      var first = dataSets[0].DataTuples.First();
      Assert.Equal(new int?[] { 120, 80, 40, 200, 5600 }, new[] { first.R, first.G, first.B, first.W, first.ColorTemperature });
      Assert.Equal(312.5, first.Illuminance);
      // A null measurement comes back as a tuple flagged IsSensorError.
      Assert.True(dataSets[0].DataTuples.Last().IsSensorError);
      Assert.Equal(new DateTime(2025, 12, 31, 23, 59, 58), dataSets[1].StartTime);
      Assert.Equal(1280, dataSets[1].AveragingTimeInMs);
      Assert.Equal(new int?[] { 1, 2, 3 }, dataSets[1].DataTuples.Select(x => x.R));
      // Progress must end at 1 and never fall on the way there.
      Assert.Equal(1, progress.Last());
      Assert.Equal(progress.OrderBy(x => x), progress);
    }

    [Fact]
    public async Task ExportsTheReadDataSetsAsZipOfCsvFiles()
    {
      device.RecordDataSet(Start, 60, 3, new Measurement(120, 80, 40, 200, 5600, 312.5), null);
      // Interval 0: the expected CSV writes "-" instead of a timestamp for every row after the
      // first.
      device.RecordDataSet(Start, 0, 0, Line(1), Line(2));
      device.RecordDataSet(Start, 60, 3, null, Line(1));
      rgbw200.Connect(device.PortName);
      var zipFile = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip"));
      var culture = CultureInfo.CurrentCulture;
      // German culture fixes the date format and decimal comma used in the expected text; finally
      // restores the culture and deletes the zip even when an assertion fails.
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        new DataSetZipWriter().Write(zipFile, await rgbw200.ReadDataSetsAsync());

        using (var zip = ZipFile.OpenRead(zipFile.FullName))
        {
          // Entry names count from 1 while data set numbers count from 0.
          Assert.Equal(new[] { "Datensatz #1.csv", "Datensatz #2.csv", "Datensatz #3.csv" }, zip.Entries.Select(x => x.FullName));
          var header = "Zeitstempel;R;G;B;W;Farbtemperatur (K); Beleuchtungsstärke (lux);;Intervallzeit (s);Integrationszeit des Sensors (ms)\n";
          // A sensor error row after the first keeps only its timestamp and one separator.
          Assert.Equal(header + "05.03.2024 14:30:15;120;80;40;200;5600;312,5;;60;320\n05.03.2024 14:31:15;\n", Content(zip.Entries[0]));
          Assert.Equal(header + "05.03.2024 14:30:15;1;2;3;4;5000;1,5;;0;40\n-;2;3;4;5;5000;2,5\n", Content(zip.Entries[1]));
          // A first row with a sensor error keeps the interval and integration time in their columns.
          Assert.Equal(header + "05.03.2024 14:30:15;;;;;;;;60;320\n05.03.2024 14:31:15;1;2;3;4;5000;1,5\n", Content(zip.Entries[2]));
        }
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
        zipFile.Delete();
      }
    }

    [Fact]
    public async Task UpdatesTheFirmwareAfterTheBootloaderWasStarted()
    {
      // Each string is one frame as hex text; the file holds them joined, and the device must
      // receive the same bytes frame by frame.
      var firmware = WriteFirmwareFile("0003010203", "000405060708", "0001FF");
      rgbw200.Connect(device.PortName);
      await rgbw200.StartBootloaderAsync();

      var (completion, progress) = await RunFirmwareUpdate(firmware);

      Assert.Null(completion.Error);
      // The percentages follow the file's 14 bytes, truncated: 5 of 14 sent gives 35, 11 of 14
      // gives 78, then 100.
      Assert.Equal(new[] { 0, 35, 78, 100 }, progress);
      Assert.Equal(new[] { "0003010203", "000405060708", "0001FF" }, device.ReceivedFrames.Select(Convert.ToHexString));
      // The client still answers commands once the update has finished.
      Assert.Equal(device.FirmwareVersion, await rgbw200.ReadFirmwareVersionAsync());
    }

    [Fact]
    public async Task AFirmwareUpdateFailsWithoutBootloaderOrWithoutFile()
    {
      rgbw200.Connect(device.PortName);

      // The device never left normal mode, so the update runs into a TimeoutException and no frame
      // reaches the device.
      var (withoutBootloader, _) = await RunFirmwareUpdate(WriteFirmwareFile("0003010203"));
      // A fresh name in the temp folder, never written, so the file is missing.
      var (withoutFile, progress) = await RunFirmwareUpdate(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".enc"));

      Assert.IsType<TimeoutException>(withoutBootloader.Error);
      Assert.Empty(device.ReceivedFrames);
      Assert.IsType<FileNotFoundException>(withoutFile.Error);
      // The missing file fails the update before any progress is reported.
      Assert.Empty(progress);
    }

    [Fact]
    public async Task CommandsQueuedAtOnceRunOneAfterTheOther()
    {
      device.RecordDataSet(Start, 60, 3, Line(1), Line(2));
      rgbw200.Connect(device.PortName);

      // All four jobs start without awaiting; counts of 2 and then 0 hold only if they run in call
      // order.
      var version = rgbw200.ReadFirmwareVersionAsync();
      var countBefore = rgbw200.GetAmountOfDataTuplesAsync();
      var reset = rgbw200.ResetMeasureDataAsync();
      var countAfter = rgbw200.GetAmountOfDataTuplesAsync();
      await Task.WhenAll(version, countBefore, reset, countAfter);

      Assert.Equal(device.FirmwareVersion, await version);
      Assert.Equal(2, await countBefore);
      Assert.Equal(0, await countAfter);
    }

    /// <summary>
    /// Channels count up from value: Line(1) gives R 1, G 2, B 3, W 4, 5000 K and 1.5 lux, the CSV
    /// row 1;2;3;4;5000;1,5.
    /// </summary>
    private static Measurement Line(int value)
    {
      return new Measurement(value, value + 1, value + 2, value + 3, 5000, value + 0.5);
    }

    private static string Content(ZipArchiveEntry entry)
    {
      using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Stores the frames as one hex text under a new temp name with the .enc extension and returns
    /// its path.
    /// </summary>
    private static string WriteFirmwareFile(params string[] frames)
    {
      var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".enc");
      File.WriteAllText(path, string.Concat(frames));
      return path;
    }

    /// <summary>
    /// Turns the updater's events into an awaitable result: completion comes through a
    /// TaskCompletionSource, whose SetResult throws if the event fires twice, and WaitAsync fails
    /// with a TimeoutException after 30 seconds.
    /// </summary>
    private async Task<(RunWorkerCompletedEventArgs, List<int>)> RunFirmwareUpdate(string firmwareFile)
    {
      var updater = new FirmwareUpdater(rgbw200, new FileInfo(firmwareFile));
      // Collects every ProgressChanged percentage in the order reported, so an update that fails
      // before sending leaves it empty.
      var progress = new List<int>();
      var completion = new TaskCompletionSource<RunWorkerCompletedEventArgs>();
      updater.ProgressChanged += (sender, args) => progress.Add(args.ProgressPercentage);
      updater.FirmwareUpdateCompleted += (sender, args) => completion.SetResult(args);
      updater.Start();
      return (await completion.Task.WaitAsync(TimeSpan.FromSeconds(30)), progress);
    }
  }
}
