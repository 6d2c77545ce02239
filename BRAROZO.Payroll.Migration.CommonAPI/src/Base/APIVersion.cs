/*
 * Reads the entry assembly's version once, caches it in a static field and returns the cached
 * value on later reads. CommonObject.IsVersion compares against it.
 */
using System.Reflection;

namespace BRAROZO.Payroll.Migration.CommonAPI.Base
{
  internal static class APIVersion
  {
    #region [Local Fields]
    private static System.Version _version;
    #endregion

    #region [Properties]

    internal  static System.Version Version
    {
      get
      {
        if (_version == null)
          _version = Assembly.GetEntryAssembly().GetName().Version;

        return _version;
      }
    }

    #endregion

  }
}
