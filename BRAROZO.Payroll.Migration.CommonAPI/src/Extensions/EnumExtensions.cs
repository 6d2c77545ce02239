using System;
using System.Linq;

namespace BRAROZO.Payroll.Migration.CommonAPI.Extensions
{
  public static class EnumExtensions
  {
    /// <summary>
    /// The attribute of type T on the enum member, or null when it has none.
    /// </summary>
    public static T GetAttribute<T>(this Enum value) where T : Attribute
    {
      return value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
    }
  }
}
