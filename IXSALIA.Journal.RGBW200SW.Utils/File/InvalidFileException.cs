using System;

namespace IXSALIA.Journal.RGBW200SW.Utils.File
{
  /// <summary>
  /// Thrown when a given file path cannot be used.
  /// </summary>
  public class InvalidFileException : Exception
  {
    public InvalidFileException(string message)
      : base(message)
    {
    }
  }
}
