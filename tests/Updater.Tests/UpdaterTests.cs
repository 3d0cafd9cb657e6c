/*
 * Runs the updater program end to end against a fresh temporary root that holds an update folder
 * (new files plus Config.xml) and an install folder. Tests reach the program three ways: invoking
 * the assembly's entry point by reflection, starting it under mono as a child process to read its
 * error output and exit code, and calling UpdaterHelper.UpdateApplication directly. The
 * constructor creates both folders and Dispose deletes the whole root. Helpers build the config
 * XML from space-separated relative paths and poll for results that appear asynchronously.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Updater;
using Updater.Code;
using Updater.Exceptions;
using Xunit;

// Windows Forms under Mono runs one message loop at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Updater.Tests
{
  public class UpdaterTests : IDisposable
  {
    /// <summary>
    /// The placeholder receives the concatenated File elements, usually built by copyAlwaysEntries.
    /// </summary>
    private const string CONFIG_PATTERN = "<Config><FilesToCopy>{0}</FilesToCopy></Config>";

    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own root named with a dash-free
    /// GUID.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "UpdaterTests-" + Guid.NewGuid().ToString("N"));
    private readonly string _updatePath;
    private readonly string _installPath;

    public UpdaterTests()
    {
      _updatePath = Path.Combine(_root, "update");
      _installPath = Path.Combine(_root, "install");
      Directory.CreateDirectory(_updatePath);
      Directory.CreateDirectory(_installPath);
    }

    public void Dispose()
    {
      // Recursive delete, so it works even when a test leaves nested folders behind.
      Directory.Delete(_root, true);
    }

    [Fact]
    public void VersionShowsTheVersionBoxAndReturns()
    {
      string message = null;
      // Main is expected to block while the version box is open, so a second thread waits for the
      // form, captures its text and closes it; without the close, runMain would not return.
      var closer = new Thread(() =>
      {
        var box = waitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault());
        // Scans every private instance string field of the form and keeps the first one containing
        // the version text.
        message = box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
          .Select(a => a.GetValue(box) as string).FirstOrDefault(a => a != null && a.Contains("Application Updater version"));
        // Close has to run on the thread that owns the form, hence Invoke.
        box.Invoke(new Action(box.Close));
      });
      closer.Start();

      runMain("/version");

      // Joining first guarantees message has been written before it is checked.
      closer.Join();
      Assert.NotNull(message);
    }

    [Fact]
    public void UpdateStopsTheAppCopiesCleansUpAndRestarts()
    {
      writeFile(_updatePath, "app.dll", "new");
      writeFile(_updatePath, "sub/data.txt", "data");
      writeFile(_updatePath, "optional.txt", "optional");
      // optional.txt is CopyIfExists and absent from the install folder, so the test expects it
      // not to be copied.
      writeConfig(copyAlwaysEntries("app.dll sub/data.txt") + "<File CopyMode='CopyIfExists'>optional.txt</File>");
      writeFile(_installPath, "app.dll", "old");
      writeFile(_installPath, "stale/stale.txt", "stale");
      writeFile(_installPath, "Updater.exe.config", "kept");
      var marker = Path.Combine(_root, "restarted");
      // The script only creates the marker file, so the marker's existence shows the updater
      // launched APPLICATIONEXEPATH.
      var script = writeFile(_root, "app.sh", "#!/bin/sh\ntouch '" + marker + "'\n");
      // The script must be executable to be started directly.
      Process.Start("chmod", "+x " + script).WaitForExit();
      // A 60-second sleep plays the running application whose PROCESSID the updater is expected to
      // end; the check below waits only 5 seconds.
      var app = Process.Start("sleep", "60");

      runMain("PROCESSID", app.Id.ToString(), "ZIPARCHIVEPATH", _updatePath, "DESTINATIONPATH", _installPath,
        "APPLICATIONEXEPATH", script);

      Assert.True(app.WaitForExit(5000));
      Assert.Equal("new", File.ReadAllText(Path.Combine(_installPath, "app.dll")));
      Assert.Equal("data", File.ReadAllText(Path.Combine(_installPath, "sub", "data.txt")));
      Assert.False(File.Exists(Path.Combine(_installPath, "optional.txt")));
      Assert.False(Directory.Exists(Path.Combine(_installPath, "stale")));
      Assert.True(File.Exists(Path.Combine(_installPath, "Updater.exe.config")));
      Assert.False(Directory.Exists(_updatePath));
      // The restart happens asynchronously, so the marker is polled for instead of checked once.
      Assert.True(waitFor(() => File.Exists(marker)));
    }

    [Fact]
    public void FailedUpdateEndsTheProgramWithItsError()
    {
      writeFile(_updatePath, "app.dll", "new");
      writeFile(_updatePath, "extra.txt", "extra");
      writeConfig(copyAlwaysEntries("app.dll"));
      // extra.txt is not listed in the config, so the run should fail; a separate process lets the
      // test observe the exit code and error output.
      var arguments = string.Format("\"{0}\" PROCESSID -1 ZIPARCHIVEPATH \"{1}\" DESTINATIONPATH \"{2}\" APPLICATIONEXEPATH \"\"",
        typeof(UpdaterHelper).Assembly.Location, _updatePath, _installPath);
      var updater = Process.Start(new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardError = true });

      // Standard error is read to the end before WaitForExit, so a full pipe cannot block the
      // child while the test waits.
      var error = updater.StandardError.ReadToEnd();

      updater.WaitForExit();
      Assert.NotEqual(0, updater.ExitCode);
      Assert.Contains("Files in archive not match to config", error);
    }

    [Fact]
    public void MissingParameterThrows()
    {
      // APPLICATIONEXEPATH is omitted; exceptions from a reflected call arrive wrapped in
      // TargetInvocationException.
      var error = Assert.Throws<TargetInvocationException>(() =>
        runMain("PROCESSID", "1", "ZIPARCHIVEPATH", _updatePath, "DESTINATIONPATH", _installPath));
      // IsType requires the exact type, not a subclass.
      Assert.IsType<UpdaterExceptionBase>(error.InnerException);
      Assert.Equal("Invalid updater input parameters", error.InnerException.Message);
    }

    /// <summary>
    /// First case: a file in the folder is not in the config. Second case: the config names a file
    /// that is not in the folder.
    /// </summary>
    [Theory]
    [InlineData("app.dll extra.txt", "app.dll")]
    [InlineData("app.dll extra.txt", "app.dll missing.dll")]
    public void UpdateFolderNotMatchingConfigCopiesNothing(string filesInFolder, string filesInConfig)
    {
      foreach (var name in filesInFolder.Split(' '))
      {
        writeFile(_updatePath, name, name);
      }
      writeConfig(copyAlwaysEntries(filesInConfig));

      assertUpdateFails("Files in archive not match to config");
    }

    /// <summary>
    /// Cases: wrong child element, Dir instead of File, File without CopyMode, and an unknown
    /// CopyMode value.
    /// </summary>
    [Theory]
    [InlineData("<Config><Files/></Config>", "Invalid config file format")]
    [InlineData("<Config><FilesToCopy><Dir CopyMode='CopyAlways'>app.dll</Dir></FilesToCopy></Config>", "Invalid config file format")]
    [InlineData("<Config><FilesToCopy><File>app.dll</File></FilesToCopy></Config>", "Invalid file format")]
    [InlineData("<Config><FilesToCopy><File CopyMode='CopyNever'>app.dll</File></FilesToCopy></Config>", "Invalid file format")]
    public void BadConfigThrows(string config, string message)
    {
      writeFile(_updatePath, "app.dll", "new");
      writeFile(_updatePath, "Config.xml", config);

      assertUpdateFails(message);
    }

    [Theory]
    [InlineData("../app.dll other.dll")]
    [InlineData("app.dll ./app.dll")]
    public void EntryOutsideTheFolderOrNamedTwiceThrows(string filesInConfig)
    {
      writeFile(_updatePath, "app.dll", "new");
      writeFile(_updatePath, "other.dll", "other");
      writeConfig(copyAlwaysEntries(filesInConfig));

      assertUpdateFails("Invalid config file");
    }

    [Fact]
    public void FindParamReturnsNullWhenTheNameIsLast()
    {
      // The name sits in the last slot with nothing after it, and the expected result is null
      // rather than an exception.
      Assert.Null(AppParamsHelper.FindParam("PROCESSID", new[] { "ZIPARCHIVEPATH", "x", "processid" }));
    }

    /// <summary>
    /// Expects the exact message, an install folder left empty and the update folder still in
    /// place.
    /// </summary>
    private void assertUpdateFails(string message)
    {
      var error = Assert.Throws<UpdaterExceptionBase>(() =>
        new UpdaterHelper().UpdateApplication(new ParameterStorage(_updatePath, _installPath, "", -1), null));
      Assert.Equal(message, error.Message);
      Assert.Empty(Directory.GetFileSystemEntries(_installPath));
      Assert.True(Directory.Exists(_updatePath));
    }

    private void runMain(params string[] args)
    {
      // The arguments are wrapped in object[] so the array reaches Main as its single parameter.
      typeof(UpdaterHelper).Assembly.EntryPoint.Invoke(null, new object[] { args });
    }

    private void writeConfig(string files)
    {
      writeFile(_updatePath, "Config.xml", string.Format(CONFIG_PATTERN, files));
    }

    private static string copyAlwaysEntries(string paths)
    {
      // For example, "app.dll sub/data.txt" yields two File elements, each with
      // CopyMode='CopyAlways'.
      return string.Concat(paths.Split(' ').Select(a => "<File CopyMode='CopyAlways'>" + a + "</File>"));
    }

    private static string writeFile(string folder, string relativePath, string text)
    {
      var path = Path.Combine(folder, relativePath);
      // Creates parent folders, so nested paths such as sub/data.txt can be written.
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, text);
      return path;
    }

    private static T waitFor<T>(Func<T> probe)
    {
      var result = probe();
      // Up to 100 retries 100 ms apart, about 10 seconds in total; on timeout it returns the
      // default value, null or false, which the callers' assertions then reject.
      for (var attempt = 0; attempt < 100 && Equals(result, default(T)); attempt++)
      {
        Thread.Sleep(100);
        result = probe();
      }
      return result;
    }
  }
}
