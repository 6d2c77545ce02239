/*
 * Small test and conversion helpers on strings, dates, ints and decimals. They cover whether a
 * value counts as set, quote handling for SQL text, lenient parsing that falls back to a default,
 * and JSON deserialisation.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace BRAROZO.Payroll.Migration.CommonAPI.Extensions
{
  public static class PopulationExtensions
  {
    public static bool Populated(this string value)
    {
      // Null, empty and whitespace-only text all count as unset.
      return value == null
                ? false
                : value.Length == 0 ? false : value.TrimStart().Length > 0;
    }

    public static bool Populated(this DateTime value)
    {
      return value != DateTime.MinValue;
    }

    public static bool Populated(this int value)
    {
      // Zero and negative numbers both count as unset.
      return value > 0;
    }

    public static bool Populated(this decimal value)
    {
      return value != 0M;
    }

    public static string SqlSafe(this string value, bool removeIncompatible = false)
    {
      // Null becomes an empty string. O'Neil becomes O''Neil, or ONeil with removeIncompatible,
      // and pipe and NUL characters are dropped in both cases.
      return (removeIncompatible
                ? value == null ? "" : value.Replace("'", "")
                : value == null ? "" : value.Replace("'", "''")
             ).Replace("|", "").Replace("\0", string.Empty);
    }

    public static bool ToBool(this string input, bool defaultValue = false)
    {
      bool success = false;

      if (bool.TryParse(input, out success))
        return success;

      return defaultValue;
    }

    public static int ToInt(this string input, int defaultValue = 0)
    {
      int success = 0;

      if (int.TryParse(input, out success))
        return success;

      return defaultValue;
    }

    public static bool IsNumeric(this string input)
    {
      long result;
      // Accepts whole numbers within long range, with an optional sign and surrounding whitespace,
      // read with the invariant culture. So "12.5" gives false.
      return long.TryParse(input, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out result);
    }

    /// <summary>
    /// Convert a JSON string into an instance of a class.
    /// Will return a default instance on error (usually invalid JSON).
    /// </summary>
    public static T JConvert<T>(this string source)
    {
      try
      {
        return JsonConvert.DeserializeObject<T>(source, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None, Formatting = Formatting.Indented });
      }
      catch (Exception)
      {
        return default(T);
      }
    }
  }


}
