using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXSALIA.Journal.RGBW200SW.Communication.Async;
using IXSALIA.Journal.RGBW200SW.Communication.Data;
using IXSALIA.Journal.RGBW200SW.Communication.Event;
using IXSALIA.Journal.RGBW200SW.Utils;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;

namespace IXSALIA.Journal.RGBW200SW.Communication
{
  /// <summary>
  /// Driver for the device on one serial port; every command clears pending input, writes a single
  /// command byte, waits a fixed time and checks the reply, which starts by echoing that byte.
  /// </summary>
  public class RGBW200 : IDisposable
  {
    /// <summary>
    /// The connection state, representing the state of the COM port (COM port opened or closed).
    /// </summary>
    private bool _connectionState;

    /// <summary>
    /// All async commands share this scheduler so that they run one after another; two commands
    /// interleaving on the port would read each other's replies.
    /// </summary>
    private readonly TaskScheduler taskScheduler = new ConsecutivelyTaskScheduler();

    private static readonly ILogger _logger = LoggingFactory.GetLogger<RGBW200>();
    private SerialPort _serialPort;

    public RGBW200()
    {
    }

    #region Events

    private ConnectionStateEventHandler _connectionStateChangedEventHandler;

    // NOTE: Lambda function implementation and usage of the lock keyword is obsolete.
    public event ConnectionStateEventHandler ConnectionStateChanged
    {
      // The Synchronized attribute locks on the instance, so subscribing and unsubscribing from
      // several threads cannot lose a handler.
      [MethodImpl(MethodImplOptions.Synchronized)] add { _connectionStateChangedEventHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)] remove { _connectionStateChangedEventHandler -= value; }
    }

    #endregion

    #region Serial port properties

    /// <summary>
    /// Throws while disconnected, because the port only exists between Connect and Disconnect.
    /// </summary>
    public int ReadTimeout
    {
      get { return _serialPort.ReadTimeout; }
      set { _serialPort.ReadTimeout = value; }
    }

    public int WriteTimeout
    {
      get { return _serialPort.WriteTimeout; }
      set { _serialPort.WriteTimeout = value; }
    }

    public bool IsConnected
    {
      get
      {
        return _connectionState;
      }
      // Every assignment raises ConnectionStateChanged, even when the value does not change.
      private set
      {
        _connectionState = value;
        TriggerConnectionStateChangedEvent(value);
      }
    }

    #endregion


    #region Connection

    public void Dispose()
    {
      if (_serialPort != null)
        _serialPort.Dispose();
    }

    /// <summary>
    /// Opens the port with the fixed device settings; if Open throws, the state stays disconnected.
    /// </summary>
    public void Connect(string com)
    {
      if (_connectionState)
        throw new InvalidOperationException("the device is already connected");

      // The baudrate is fixed at 115200 and the parity is none, which are not defined/editable by the user.
      _serialPort = new SerialPort(com, RGBW200ConnectionUtils.BaudRate, RGBW200ConnectionUtils.DeviceParity,
        RGBW200ConnectionUtils.Databits, RGBW200ConnectionUtils.DeviceStopBits)
      {
        ReadTimeout = RGBW200ConnectionUtils.ReadTimeoutInMs,
        WriteTimeout = RGBW200ConnectionUtils.WriteTimeoutInMs
      };
      _serialPort.Open();

      // update connection state
      IsConnected = true;
    }

    public void Disconnect()
    {
      if (!_connectionState)
        throw new InvalidOperationException("the device is already disconnected");

      // The port is dropped after closing, so the next Connect builds a new one and
      // CheckForConnection fails until then.
      _serialPort.Close();
      _serialPort = null;

      // update connection state
      IsConnected = false;
    }

    #endregion

    #region Plain read and write operations

    public IEnumerable<byte> ReadRemaining()
    {
      return _serialPort.BaseStream.ReadAllBytes();
    }

    public void SendFrame(IEnumerable<byte> frame)
    {
      _serialPort.BaseStream.WriteBytes(frame);
    }

    public byte Read()
    {
      var b = _serialPort.ReadByte();

      if (b == -1)
        throw new IOException("the single byte could not be read");

      return (byte)b;
    }

    #endregion

    /// <summary>
    /// Queued on the shared scheduler; faults surface through the returned task.
    /// </summary>
    public Task<string> ReadFirmwareVersionAsync()
    {
      var task = new Task<string>(ReadFirmwareVersion);
      task.Start(taskScheduler);
      return task;
    }

    private string ReadFirmwareVersion()
    {
      CheckForConnection();

      // log current operation
      _logger.Info("firmware version will be read");

      // build byte array and send it
      var bytes = new byte[] { 86 };
      // Discards leftover input so the reply read below belongs to this command only.
      _serialPort.BaseStream.ReadAllBytes();
      _serialPort.BaseStream.WriteBytes(bytes);

      // wait until the device has answered
      Thread.Sleep(RGBW200ConnectionUtils.DefaultBreakBetweenWriteAndReadInMs);

      // read the answer and transform all bytes into a single string (without "\n")
      var answer = _serialPort.BaseStream.ReadAllBytes();
      _logger.Debug($"raw firmware version string received: {answer.ToHexString()}");
      var answerString = Encoding.UTF8.GetString(answer.ToArray());
      // Example: a reply of 11 prefix characters followed by the version yields just the version
      // text; replies without a version are rejected.
      answerString = answerString.Trim(new[] { ' ' , '\n'  });

      // the answer needs to be longer than the 11 character prefix
      if (answerString.Length <= 11)
        throw new IOException("the firmware version could not be read");

      // return the raw version number (without the prefix)
      return answerString.Substring(11, answerString.Length - 11);
    }

    public Task ResetMeasureDataAsync()
    {
      var task = new Task(ResetMeasureData);
      task.Start(taskScheduler);
      return task;
    }

    private void ResetMeasureData()
    {
      CheckForConnection();

      // build byte array and send it
      var bytes = new byte[] { 68 };
      _serialPort.BaseStream.ReadAllBytes();
      _serialPort.BaseStream.WriteBytes(bytes);

      // wait until the device has answered (wait more than for other operations because we can't control this readout process)
      Thread.Sleep(2000);

      // read the result of the operation and check for it
      var answer = _serialPort.BaseStream.ReadAllBytes();
      if (answer.Count() != 1 || answer.Single() != 68)
        throw new IOException("the measure data could not be restored");
    }

    public Task PerformFactoryResetAsync()
    {
      var task = new Task(PerformFactoryReset);
      task.Start(taskScheduler);
      return task;
    }

    private void PerformFactoryReset()
    {
      CheckForConnection();

      // build byte array and send it
      var bytes = new byte[] { 88 };
      _serialPort.BaseStream.ReadAllBytes();
      _serialPort.BaseStream.WriteBytes(bytes);

      // wait until the device has answered
      Thread.Sleep(1000);

      // read the result of the operation and check for it
      var answer = _serialPort.BaseStream.ReadAllBytes();
      // Only the first byte is checked here, so extra trailing bytes are accepted.
      if (answer.Count() < 1 || answer.First() != 88)
        throw new IOException("the factory reset could not be performed");
    }

    public Task<int> GetAmountOfDataTuplesAsync()
    {
      var task = new Task<int>(GetAmountOfDataTuples);
      task.Start(taskScheduler);
      return task;
    }

    private int GetAmountOfDataTuples()
    {
      CheckForConnection();

      var bytes = new byte[] { 76 };
      _serialPort.BaseStream.ReadAllBytes();
      _serialPort.BaseStream.WriteBytes(bytes);

      // wait until the device has answered
      Thread.Sleep(RGBW200ConnectionUtils.DefaultBreakBetweenWriteAndReadInMs);

      // read the result of the operation and check for it
      var answer = _serialPort.BaseStream.ReadAllBytes();
      var answerString = Encoding.UTF8.GetString(answer.ToArray());
      // The device may answer with a text saying there is no data instead of a count; that is
      // treated as zero records.
      if (answerString.Contains("No Data"))
        return 0;

      // the answer needs the 14 character prefix, at least one digit and the closing character
      if (answer.Count() < 16 || answer.First() != 76)
        throw new IOException("the amount of data tuples could not be gotten");

      // build new array with only the "number of entries" string and convert it to an int string
      var lengthOfNumber = answer.Count() - 14 - 1;
      var result = new byte[lengthOfNumber];
      Array.Copy(answer.ToArray(), 14, result, 0, lengthOfNumber);

      return Int32.Parse(Encoding.UTF8.GetString(result));
    }

    public Task StartBootloaderAsync()
    {
      var task = new Task(StartBootloader);
      task.Start(taskScheduler);
      return task;
    }

    /// <summary>
    /// Public and synchronous, so callers can bypass the scheduler and race with queued commands.
    /// </summary>
    public void StartBootloader()
    {
      CheckForConnection();

      // build byte array and send it
      var bytes = new byte[] { 33 };
      _serialPort.BaseStream.ReadAllBytes();
      _serialPort.BaseStream.WriteBytes(bytes);

      // wait until the device has answered
      Thread.Sleep(RGBW200ConnectionUtils.DefaultBreakBetweenWriteAndReadInMs);

      // read the result of the operation and check for it
      var answer = _serialPort.BaseStream.ReadAllBytes();
      if (!answer.Any() || answer.First() != 33)
        throw new IOException("the bootloader could not be started");
    }

    public Task<IEnumerable<DataSet>> ReadDataSetsAsync()
    {
      var task = new Task<IEnumerable<DataSet>>(ReadDataSets);
      task.Start(taskScheduler);
      return task;
    }

    private IEnumerable<DataSet> ReadDataSets()
    {
      CheckForConnection();

      // The count is requested first so that progress can be reported; when there are zero
      // records, the read command is never sent.
      var expectedAmountOfDataTuples = GetAmountOfDataTuples();
      if (expectedAmountOfDataTuples <= 0)
        return Enumerable.Empty<DataSet>();

      _logger.Info($"begin to read data sets (expected data tuple(s): {expectedAmountOfDataTuples})");

      var bytes = new byte[] { 82 };
      _serialPort.BaseStream.ReadAllBytes();
      _serialPort.BaseStream.WriteBytes(bytes);

      // wait until the device has answered because we're using a stream to read it, which means that the transfer is not finished yet; maybe data is "lost" when the command is sent to early
      Thread.Sleep(RGBW200ConnectionUtils.DefaultBreakBetweenWriteAndReadInMs);

      // perform read of measure data; happens in a non-blocking way
      var startingTimestamp = DateTime.Now;
      var dataSetReader = new DataSetReader();
      var amountOfReadDataTuples = 0;
      var previousProgressPercentage = 0.0;
      do
      {
        // read all data from device
        var buffer = new byte[5000];
        int readBytes;
        try
        {
          // With the short read timeout, a quiet line raises TimeoutException here instead of
          // blocking the loop for long.
          readBytes = _serialPort.BaseStream.Read(buffer, 0, buffer.Length);
        }
        catch (TimeoutException) // the timeout exception is used because it must not be the case that there are bytes but these are cleared in the reader (because there it is checked when no data is received)
        {
          readBytes = 0;
        }
        var receivedBytes = buffer.Take(readBytes).ToList();

        if (receivedBytes.Any())
          startingTimestamp = DateTime.Now; // reset timeout so that it is only used when the time is in fact over

        // extract values from read bytes and store it in the data sets
        dataSetReader.Read(receivedBytes);

        // update GUI 
        amountOfReadDataTuples = dataSetReader.AmountOfReadDataTuples;
        var progressPercentage = 0.0;
        if (expectedAmountOfDataTuples > 0)
        {
          progressPercentage = (double)amountOfReadDataTuples / expectedAmountOfDataTuples;
          // Progress is only reported when it rises, so polls that receive nothing do not repeat
          // the last value.
          if (progressPercentage > previousProgressPercentage /* this is needed because of the timeout exception set above in the read procedure */)
          {
            TriggerReadDataSetsProgressChangedEvent(progressPercentage);
            previousProgressPercentage = progressPercentage;
          }
        }

        // check if everything is done
        if (dataSetReader.IsFinished)
        {
          // Always ends with 100 % on success, even if fewer records than expected were counted.
          TriggerReadDataSetsProgressChangedEvent(1);

          _logger.Info($"read {dataSetReader.DataSets.Count()} data set(s) with {amountOfReadDataTuples} data tuple(s) from device");
          
          return dataSetReader.DataSets;
        }

        Thread.Sleep(10);
      } while ((startingTimestamp + RGBW200ConnectionUtils.TimeoutForReceivingAnswerForReadingDataSets) > DateTime.Now);

      _logger.Debug($"cannot read data sets from device, raw message:\n{dataSetReader.RawDataAsString}");

      throw new IOException(
        $"the data sets could not be read (expected tuples: {expectedAmountOfDataTuples}, received tuples: {amountOfReadDataTuples})");
    }

    #region Trigger Events

    private void TriggerConnectionStateChangedEvent(bool isConnected)
    {
      if (_connectionStateChangedEventHandler != null)
        _connectionStateChangedEventHandler(this, new ConnectionStateEventArgs(isConnected));
    }

    private ReadDataSetProgressEventHandler _readDataSetProgressEventHandler;

    // NOTE: Lambda function implementation and usage of the lock keyword is obsolete.
    public event ReadDataSetProgressEventHandler ReadDataSetProgressChanged
    {
      [MethodImpl(MethodImplOptions.Synchronized)] add { _readDataSetProgressEventHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)] remove { _readDataSetProgressEventHandler -= value; }
    }

    private void TriggerReadDataSetsProgressChangedEvent(double progress)
    {
      if (_readDataSetProgressEventHandler != null)
        _readDataSetProgressEventHandler(this, new ReadDataSetProgressEventArgs { Progress = progress });
    }

    #endregion

    /// <summary>
    /// Finding the port closed also resets IsConnected, so subscribers learn about a lost
    /// connection.
    /// </summary>
    private void CheckForConnection()
    {
      if (_serialPort == null || !_serialPort.IsOpen)
      {
        IsConnected = false;

        throw new IOException("only available if connected to the device");
      }
    }
  }
}
