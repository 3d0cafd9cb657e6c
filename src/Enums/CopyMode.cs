/*
 * Either always copy a listed file, or only replace an existing one.
 */
namespace Updater.Enums
{
  public enum CopyMode
  {
    CopyAlways = 0,
    CopyIfExists = 1
  }
}
