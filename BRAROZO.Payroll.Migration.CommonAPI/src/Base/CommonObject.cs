/*
 * Base for data objects. It provides a Populated flag that is false unless overridden, a check
 * against the running assembly's version, and a console dump of the type's property names.
 */
using System;
using System.Linq;
using System.Reflection;


namespace BRAROZO.Payroll.Migration.CommonAPI.Base
{
  [Serializable]
  public class CommonObject : CommonDisposable, IDisposable
  {
    #region [Construction]

    public CommonObject()
    {
    }

    #endregion

    #region [Properties]

    public virtual bool Populated
    {
      get { return false; }
    }

    #endregion

    #region [Methods]

    #region [Version]
    public bool IsVersion(int major, int minor, int build = 0, int revision = 0)
    {
      var version = new Version(major, minor, build, revision);

      return APIVersion.Version.CompareTo(version) < 0;
    }

    #endregion

    #region [Debug]

    public void Debug(bool includeChildren = false, int depth = 0)
    {
      var indent = (0 < depth) ? new string(' ', depth * 2) : "";

      Console.WriteLine("DEBUG " + GetType().Name);

      foreach (var p in GetType().GetProperties().OrderBy(p => p.Name))
      {
        // Only the names are written; every value prints as the literal text [VALUE].
        Console.WriteLine(p.Name + " = [VALUE]");
      }
    }

    #endregion

    #endregion

  }
}
