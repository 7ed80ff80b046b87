using System;

namespace IXSALIA.Journal.RGBW200SW.Utils.Logging
{
  /// <summary>
  /// Writes log messages of one class at the usual levels.
  /// </summary>
  public interface ILogger
  {
    void Debug(string message);

    void Info(string message);

    void Warn(string message);

    void Warn(string message, Exception exception);

    void Error(string message);

    void Error(string message, Exception exception);

    /// <summary>
    /// Logs any object, for example the exception object of an unhandled exception.
    /// </summary>
    void Error(object message);
  }
}
