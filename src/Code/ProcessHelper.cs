/*
 * Starts a program by path, and ends a process by id by finding it, killing it and waiting a
 * second, for up to four attempts while it still appears.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Updater.Code
{
  public class ProcessHelper
  {
    private const int DEF_DELEY_LENGTH = 1000;
    private const int DEF_KILL_ATTEMPT = 3;

    public static void StartProcess(string path)
    {
      Process.Start(path);
    }

    public static void KillProcess(int processId)
    {
      var killAttemptIndex = 0;
      Process processToKill;
      do
      {
        // If no process has the id, the loop ends without killing anything.
        processToKill = Process.GetProcesses().Where(a => a.Id == processId).FirstOrDefault();
        if (processToKill != null)
        {
          processToKill.Kill();
          Thread.Sleep(DEF_DELEY_LENGTH);
        }
        killAttemptIndex++;
      } while (processToKill != null && killAttemptIndex <= DEF_KILL_ATTEMPT);
    }
  }
}
