/*
 * Builds API method names from a data type's name: the action, then the type name without a
 * leading "Common", made plural if asked. For example, a CommonCompany with action "Get" gives
 * "GetCompany", or "GetCompanies" when pluralised.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Base
{
  public static class CommonDataExtensions
  {
    public static string GetMethod<T>(this T data, bool pluralise = false) where T : CommonObject
    {
      return data.MethodName<T>("Get", pluralise);
    }

    public static string SaveMethod<T>(this T data, bool pluralise = false) where T : CommonObject
    {
      return data.MethodName<T>("Save", pluralise);
    }

    public static string MethodName<T>(this T data, string action, bool pluralise = false) where T : CommonObject
    {
      return data.GetType().MethodName(action, pluralise);
    }

    public static string MethodName(this Type type, string action, bool pluralise = false)
    {
      var name = action + type.Name.RemovePrefix("Common");

      if (!pluralise)
        return name;

      return name.Pluralise();
    }

    private static string RemovePrefix(this string word, string prefix)
    {
      // The check ignores case, so "commonPay" also loses its first six characters.
      if (!word.StartsWith("Common", StringComparison.OrdinalIgnoreCase))
        return word;

      return word.Substring("Common".Length);
    }

    public static string Pluralise(this string text)
    {
      if (!text.EndsWith("s"))
      {
        // A y after a consonant becomes "ies" ("Company" to "Companies"), and a y after a vowel
        // just takes an s ("Day" to "Days"). Text that already ends in s is returned unchanged.
        if (text.EndsWith("y") && !text.EndsWith("ay") && !text.EndsWith("ey") && !text.EndsWith("iy") && !text.EndsWith("oy") && !text.EndsWith("uy"))
          text = text.Substring(0, text.Length - 1) + "ies";
        else
          text = text + "s";
      }

      return text;
    }

    public static T GetParent<T>(this CommonData commonData) where T : CommonData
    {
      // Returns null both when there is no parent and when the parent is not a T.
      if (!commonData.HasParent)
        return default(T);

      return commonData.Parent as T;
    }

  }

}
