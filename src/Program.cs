/*
 * Entry point that reads the process id, extracted update folder, destination folder and
 * executable path from command-line name and value pairs. It then runs the progress form that
 * performs the update. A first argument of /VERSION only shows a version box and exits.
 */
using System;
using System.Windows.Forms;
using Updater.Code;
using Updater.Exceptions;
using Updater.UIElements;

namespace Updater
{
  static class Program
  {
    private const string PROCESS_ID_IDENT = "PROCESSID";
    private const string ZIP_PATH_IDENT = "ZIPARCHIVEPATH";
    private const string DESTINATION_PATH_IDENT = "DESTINATIONPATH";
    private const string APP_EXE_PATH_IDENT = "APPLICATIONEXEPATH";
    private const string APP_VERSION = "/VERSION";
    private const string DEF_EXCEPTION_PATTERN = "Parameter value is missing. Parameter name - {0}";

    [STAThread]
    public static void Main(string[] args)
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      if (args.Length > 0 && args[0].ToUpper() == APP_VERSION)
      {
        MessageBox.Show(string.Concat( "Bluefield Tools, Inc. © 2014\n\nApplication Updater version ", 
          Application.ProductVersion));
        return;
      }

      var processId = AppParamsHelper.FindParam(PROCESS_ID_IDENT, args);
      var zipPath = AppParamsHelper.FindParam(ZIP_PATH_IDENT, args);
      var destinationPath = AppParamsHelper.FindParam(DESTINATION_PATH_IDENT, args);
      var appExePath = AppParamsHelper.FindParam(APP_EXE_PATH_IDENT, args);

      // Any missing value throws before the form opens, and a non-numeric process id makes
      // int.Parse throw below.
      if (zipPath==null || destinationPath==null || processId==null||appExePath==null)
      {
        throw new UpdaterExceptionBase("Invalid updater input parameters");
      }

      var storage = new ParameterStorage(zipPath, destinationPath, appExePath, int.Parse(processId));
      Application.Run(new UpdaterForm(storage));
    }
  }
}
