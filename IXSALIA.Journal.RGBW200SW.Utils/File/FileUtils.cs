using System;
using System.IO;

namespace IXSALIA.Journal.RGBW200SW.Utils.File
{
  /// <summary>
  /// Checks file paths before they are used.
  /// </summary>
  public static class FileUtils
  {
    /// <summary>
    /// True when the path can name a file: it is not empty, holds no invalid characters and ends in
    /// a file name. Whether the file exists is not checked.
    /// </summary>
    public static bool IsFilePathValid(string filePath)
    {
      if (string.IsNullOrWhiteSpace(filePath) || filePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        return false;

      try
      {
        var fileName = Path.GetFileName(Path.GetFullPath(filePath));
        return fileName.Length > 0 && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
