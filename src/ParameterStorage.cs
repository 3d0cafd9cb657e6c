/*
 * Holds the four values an update run needs: extracted update folder, application folder,
 * executable to restart and process id to stop, all set once in the constructor.
 */
namespace Updater
{
  public class ParameterStorage
  {
    public ParameterStorage(string zipContainerPath, string applicationFolderPath, string applicationExePath, int parentProcessId)
    {
      ApplicationExePath = applicationExePath;
      ApplicationFolderPath = applicationFolderPath;
      ZipContainerPath = zipContainerPath;
      ParentProcessId = parentProcessId;
    }

    public string ZipContainerPath { get; private set; }

    public string ApplicationFolderPath { get; private set; }

    public string ApplicationExePath { get; private set; }

    public int ParentProcessId { get; private set; }
  }
}
