/*
 * Applies an already extracted update to an application folder. UpdateApplication stops the
 * running application and reads Config.xml from the extracted folder into a file list. It checks
 * that the folder holds exactly those files, copies them over, deletes other files except a few
 * fixed names, prunes empty subfolders, removes the extracted folder and restarts the executable.
 * Progress goes to an optional callback at 30, 60, 90 and 100, and any exception stops the
 * remaining steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Updater.DataObjects;
using Updater.Exceptions;

namespace Updater.Code
{
  public class UpdaterHelper
  {
    private const string CONFIG_FILE_NAME = "Config.xml";

    public void UpdateApplication(ParameterStorage parameters, Action<int, string> statusHandler)
    {
      // Stopping the process first releases its files so they can be overwritten and deleted
      // below.
      ProcessHelper.KillProcess(parameters.ParentProcessId);

      //uniziping files
      updateStatus(statusHandler, 30, "Uniziping files");

      var pathToConfig = Path.Combine(parameters.ZipContainerPath, CONFIG_FILE_NAME);

      var doc = XDocument.Load(pathToConfig);
      var listToCopy = XMLConfigParser.Instance.ParseFilesToCopy(doc);

      // A mismatch aborts before anything in the application folder has changed.
      if (!validateUnzippedFolder(listToCopy, parameters.ZipContainerPath))
      {
        throw new UpdaterExceptionBase("Files in archive not match to config");
      }

      //copying files
      updateStatus(statusHandler, 60, "Copying files");

      copyFilesToDestFolderAndDeleteTresh(listToCopy, parameters.ApplicationFolderPath, parameters.ZipContainerPath);

      updateStatus(statusHandler, 90, "Deleting files and folders");

      deleteEmptyFoldersRec(parameters.ApplicationFolderPath);

      Directory.Delete(parameters.ZipContainerPath, true);

      updateStatus(statusHandler, 100, "Update operation is completed");

      if (!string.IsNullOrEmpty(parameters.ApplicationExePath))
      {
        ProcessHelper.StartProcess(parameters.ApplicationExePath);
      }
    }

    private void updateStatus(Action<int, string> statusHandler, int progress, string statusText)
    {
      if (statusHandler != null)
      {
        statusHandler(progress, statusText);
      }
    }

    /// <summary>
    /// Returns true only when the folder holds one file more than the list, leaving room for
    /// Config.xml read from the same folder, and every listed path exists. Example: three entries
    /// pass the count check with four files on disk.
    /// </summary>
    private bool validateUnzippedFolder(List<FileToCopy> checkList, string checkingFolderPath)
    {
      var result = false;

      var filesInFolder = getFilesInFolderRecursively(checkingFolderPath);
      var set = new HashSet<string>();
      if (checkList.Count == (filesInFolder.Count - 1))
      {
        foreach (var fileToCopy in checkList)
        {
          var isExists = fileToCopy.IsFileExistsInFolder(checkingFolderPath);

          var pathInFolder = new FileInfo(fileToCopy.GetFilePathInFolder(checkingFolderPath)).FullName.ToUpper();
          // Two entries that resolve to the same full path, compared in upper case, throw instead
          // of returning false.
          if (set.Contains(pathInFolder))
          {
            throw new UpdaterExceptionBase("Invalid config file");
          }
          set.Add(pathInFolder);

          // A missing file returns false at once, so later entries are not checked for duplicates.
          if (!isExists) return false;
        }
        result = true;
      }

      return result;
    }

    /// <summary>
    /// Copies each selected file, creating folders and overwriting, then deletes destination files
    /// that are not listed unless their names are skipped. Example: with a.dll CopyAlways and b.dll
    /// CopyIfExists, a destination without b.dll gets only a.dll, and a stray c.txt is deleted.
    /// </summary>
    private void copyFilesToDestFolderAndDeleteTresh(List<FileToCopy> copyFilesList, string pathToDestinationFolder, string pathToSourceFolder)
    {
      foreach (var fileToCopy in copyFilesList)
      {
        var shouldBeCopied =
          fileToCopy.CopyModeState != Enums.CopyMode.CopyIfExists ||
          (fileToCopy.CopyModeState == Enums.CopyMode.CopyIfExists && fileToCopy.IsFileExistsInFolder(pathToDestinationFolder));

        if (!shouldBeCopied) continue;

        var pathTo = fileToCopy.GetFilePathInFolder(pathToDestinationFolder);

        var directoryName = Path.GetDirectoryName(pathTo);

        if (!Directory.Exists(directoryName))
          Directory.CreateDirectory(directoryName);

        File.Copy(fileToCopy.GetFilePathInFolder(pathToSourceFolder), pathTo, true);
      }

      var filesInDestFolder = getFilesInFolderRecursively(pathToDestinationFolder);
      foreach (var item in filesInDestFolder)
      {
        var isFileInCopyingList = copyFilesList.Any(a => new FileInfo(a.GetFilePathInFolder(pathToDestinationFolder)).FullName.ToUpper() == item.FullName.ToUpper());
        if (!isFileInCopyingList && !shouldBeSkipped(item.Name))
        {
          item.Delete();
        }
      }
    }

    /// <summary>
    /// Deletes only subfolders that are empty when visited and recurses into those with subfolders;
    /// a parent emptied by that recursion, and the root itself, remain.
    /// </summary>
    private void deleteEmptyFoldersRec(string folderPath)
    {
      var subFolders = Directory.GetDirectories(folderPath);
      foreach (var item in subFolders)
      {
        var files = Directory.GetFiles(item);
        var folders = Directory.GetDirectories(item);
        if (files.Length + folders.Length == 0)
        {
          Directory.Delete(item);
        }
        else if (folders.Length > 0)
          deleteEmptyFoldersRec(item);
      }
    }

    /// <summary>
    /// Flattens all files under the folder depth first; a missing folder gives an empty list.
    /// </summary>
    private List<FileInfo> getFilesInFolderRecursively(string folderPath)
    {
      var result = new List<FileInfo>();

      if (Directory.Exists(folderPath))
      {
        var filesInFolder = Directory.GetFiles(folderPath);
        foreach (var file in filesInFolder)
        {
          result.Add(new FileInfo(file));
        }

        var subdirs = Directory.GetDirectories(folderPath);

        foreach (var subDir in subdirs)
        {
          result.AddRange(getFilesInFolderRecursively(subDir));
        }
      }

      return result;
    }

    /// <summary>
    /// Case-insensitive check against four fixed names, such as UPDATER.EXE, that cleanup keeps
    /// even when unlisted.
    /// </summary>
    private bool shouldBeSkipped(string fileName)
    {
      fileName = fileName.ToUpper();
      bool result = false;

      if (fileName == "UPDATER.EXE")
        result = true;

      if (fileName == "UNINSTALL.EXE")
        result = true;

      if (fileName == "UPDATER.EXE.CONFIG")
        result = true;

      if (fileName == "DELETESKYPEHISTORY-NE.VSHOST.EXE")
        result = true;

      return result;
    }
  }
}
