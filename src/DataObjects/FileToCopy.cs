/*
 * Represents one config entry, a relative path with a copy mode, and resolves it against a folder.
 * Each resolution checks that the combined path stays inside that folder and throws otherwise, so
 * an entry cannot reach files outside it.
 */
using System;
using System.IO;
using Updater.Enums;
using Updater.Exceptions;

namespace Updater.DataObjects
{
  public class FileToCopy
  {
    public static bool IsFileExistsInFolder(string folderPath, string filePath)
    {
      return File.Exists(GetFilePathInFolder(folderPath, filePath));
    }

    public static string GetFilePathInFolder(string folderPath, string filePath)
    {
      var combinedPath = Path.Combine(folderPath, filePath);
      if (!isInsideFolder(folderPath, combinedPath))
      {
        throw new UpdaterExceptionBase("Invalid config file");
      }
      return combinedPath;
    }

    /// <summary>
    /// Normalizes both paths and compares prefixes case-insensitively. The added trailing separator
    /// stops C:\app from accepting C:\app2\x.dll, and C:\app with ..\x.dll becomes C:\x.dll and is
    /// rejected. An empty path counts as the current directory.
    /// </summary>
    private static bool isInsideFolder(string folderPath, string combinedPath)
    {
      var baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
      if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        baseFullPath += Path.DirectorySeparatorChar;
      }
      var fullPath = Path.GetFullPath(string.IsNullOrEmpty(combinedPath) ? "." : combinedPath);
      return fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
    }

    public FileToCopy(string pathToFile, CopyMode copyMode)
    {
      FilePath = pathToFile;
      CopyModeState = copyMode;
    }

    public string FilePath{ get; private set; }

    public CopyMode CopyModeState { get; private set; }

    public bool IsFileExistsInFolder(string folderPath)
    {
      return IsFileExistsInFolder(folderPath, FilePath);
    }

    public string GetFilePathInFolder(string folderPath)
    {
      return GetFilePathInFolder(folderPath, FilePath);
    }
  }
}
