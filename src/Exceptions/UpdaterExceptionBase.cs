/*
 * Exception raised for config, parameter and file list errors.
 */
using System;

namespace Updater.Exceptions
{
  public class UpdaterExceptionBase : Exception
  {
    public UpdaterExceptionBase() { }

    public UpdaterExceptionBase(string message)
      : base(message)
    {
    }
  }
}
