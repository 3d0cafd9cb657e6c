/*
 * Turns the update config into a list of files to copy through a shared singleton parser. The
 * first element anywhere named FilesToCopy, in any letter case, must exist. Each of its child
 * elements must be named File and carry a CopyMode attribute of CopyAlways or CopyIfExists;
 * otherwise parsing throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Updater.DataObjects;
using Updater.Exceptions;

namespace Updater.Code
{
  public class XMLConfigParser
  {
    private const string FILES_TO_COPY_IDENT = "FILESTOCOPY";
    private const string FILES_TO_SKIP_IDENT = "FILESTOSKIP";
    private const string FILE_IDENT = "FILE";
    private const string COPY_MODE_IDENT = "COPYMODE";
    private const string SHOULD_EXISTS_IDENT = "SHOULDEXISTS";
    private const string COPY_ALWAYS_PARAM = "COPYALWAYS";
    private const string COPY_IF_EXISTS_PARAM = "COPYIFEXISTS";

    private static XMLConfigParser _instance = new XMLConfigParser();
    public static XMLConfigParser Instance { get { return _instance; } }

    public List<FileToCopy> ParseFilesToCopy(XDocument document)
    {
      var result = new List<FileToCopy>();

      var filesBlock = document.Descendants().Where(a => a.Name.LocalName.ToUpper() == FILES_TO_COPY_IDENT).FirstOrDefault();
      if (filesBlock == null)
      {
        throw new UpdaterExceptionBase("Invalid config file format");
      }

      // An empty block yields an empty list rather than an error.
      foreach (var fileNode in filesBlock.Elements())
      {
        if (fileNode.Name.LocalName.ToUpper() != FILE_IDENT)
        {
          throw new UpdaterExceptionBase("Invalid config file format");
        }

        result.Add(parseFileToCopyElement(fileNode));
      }

      return result;
    }

    private FileToCopy parseFileToCopyElement(XElement fileNode)
    {
      var copyModeAttrib = fileNode.Attributes().Where(a => a.Name.LocalName.ToUpper() == COPY_MODE_IDENT).FirstOrDefault();
      if (copyModeAttrib == null)
      {
        throw new UpdaterExceptionBase("Invalid file format");
      }

      var copyModeValue = copyModeAttrib.Value.ToUpper();
      var copyMode = Enums.CopyMode.CopyAlways;

      if (copyModeValue == COPY_ALWAYS_PARAM)
      {
        copyMode = Enums.CopyMode.CopyAlways;
      }
      else if (copyModeValue == COPY_IF_EXISTS_PARAM)
      {
        copyMode = Enums.CopyMode.CopyIfExists;
      }
      else
      {
        throw new UpdaterExceptionBase("Invalid file format");
      }

      // The element text is the file path relative to a folder; for example <File
      // CopyMode="copyifexists">bin\a.dll</File> gives bin\a.dll with CopyIfExists.
      return new FileToCopy(fileNode.Value, copyMode);
    }
  }
}
