using System;
using log4net;

namespace IXSALIA.Journal.RGBW200SW.Utils.Logging
{
  /// <summary>
  /// Hands out loggers that write through log4net, named after the class that logs.
  /// </summary>
  public static class LoggingFactory
  {
    public static ILogger GetLogger<T>()
    {
      return new Log4NetLogger(LogManager.GetLogger(typeof(T)));
    }

    /// <summary>
    /// Passes every call on to the log4net logger of the class.
    /// </summary>
    private class Log4NetLogger : ILogger
    {
      private readonly ILog log;

      public Log4NetLogger(ILog log)
      {
        this.log = log;
      }

      public void Debug(string message)
      {
        log.Debug(message);
      }

      public void Info(string message)
      {
        log.Info(message);
      }

      public void Warn(string message)
      {
        log.Warn(message);
      }

      public void Warn(string message, Exception exception)
      {
        log.Warn(message, exception);
      }

      public void Error(string message)
      {
        log.Error(message);
      }

      public void Error(string message, Exception exception)
      {
        log.Error(message, exception);
      }

      public void Error(object message)
      {
        log.Error(message);
      }
    }
  }
}
