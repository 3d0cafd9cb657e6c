using System;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;
using Updater.Code;

namespace Updater.UIElements
{
  public partial class UpdaterForm : Form
  {
    private ParameterStorage _parameters;
    public UpdaterForm()
    {
      InitializeComponent();
    }

    public UpdaterForm(ParameterStorage parameters) : this()
    {
      _parameters = parameters;
    }

    private void UpdaterForm_Load(object sender, EventArgs e)
    {
      var callback = new AsyncCallback(callbackHandler);
      var statusHandler = new Action<int, string>(updateStatus);
      var helper = new UpdaterHelper();
      
      // Runs the update on a thread-pool thread so the form stays responsive. The callback closes
      // the form once the update ends, or rethrows the exception that ended it.
      new Action<ParameterStorage, Action<int, string>>(helper.UpdateApplication).BeginInvoke(
        _parameters, statusHandler, callback, null);
    }

    void callbackHandler(IAsyncResult acyncResult)
    {
      ((Action<ParameterStorage, Action<int, string>>)((AsyncResult)acyncResult).AsyncDelegate).EndInvoke(acyncResult);
      Invoke(new ThreadStart(() =>
      {
        Close();
      }));
    }

    /// <summary>
    /// Called from the worker thread, so control changes are marshalled to the UI thread with
    /// Invoke.
    /// </summary>
    private void updateStatus(int progress, string statusText)
    {
      Invoke(new Action(() =>
      {
        lblAction.Text = statusText;
        prgBar.Value = progress;
      }));
    }
  }
}
