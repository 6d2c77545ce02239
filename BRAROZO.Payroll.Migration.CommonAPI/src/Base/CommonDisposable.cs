using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Base
{
  /// <summary>
  /// Base of the common objects: disposing releases nothing and clears no data, so an item that is
  /// disposed while still held in a list stays usable.
  /// </summary>
  [Serializable]
  public class CommonDisposable : IDisposable
  {
    public void Dispose()
    {
      GC.SuppressFinalize(this);
    }
  }
}
