/*
 * Looks up a command-line value: the argument right after the first case-insensitive match of the
 * name, or null if absent or last.
 */
using System;
namespace Updater.Code
{
  public class AppParamsHelper
  {
    public static string FindParam(string paramName, string[] args)
    {
      string result = null;
      var index = 0;
      for (; index < args.Length; index ++)
      {
        var arg = args[index];
        if (arg.ToUpper() != paramName.ToUpper()) continue;
        if (index + 1 < args.Length)
          result = args[index + 1];
        break;
      }
      return result;
    }
  }
}
