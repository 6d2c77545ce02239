using System;
using System.Diagnostics;

namespace BRAROZO.Payroll.Migration.CommonAPI.Extensions
{
  public static class StringExtensions
  {
    /// <summary>
    /// Puts the destination product's name where a message says [NextGenName].
    /// </summary>
    public static string ReplaceProductNames(this string text)
    {
      return text?.Replace("[NextGenName]", "Teltatro");
    }

    /// <summary>
    /// A text value of a key under HKEY_CURRENT_USER, or null where the key or the value is missing.
    /// </summary>
    public static string CurrentUserRegistryValueString(this string keyPath, string valueName)
    {
      using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath))
        return key?.GetValue(valueName) as string;
    }

    /// <summary>
    /// A text value of a key under HKEY_LOCAL_MACHINE, or null where the key or the value is missing.
    /// </summary>
    public static string LocalMachineRegistryValueString(this string keyPath, string valueName)
    {
      using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
        return key?.GetValue(valueName) as string;
    }

    public static bool IsBlank(this string value)
    {
      return string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// Writes the text to the trace listeners with the time taken since start.
    /// </summary>
    public static void DoTrace(this string text, DateTime start)
    {
      Trace.WriteLine($"{text} [{(DateTime.Now - start).TotalMilliseconds:0} ms]");
    }

    /// <summary>
    /// The name of a pay frequency code: "W", "2", "4", "M", "Q", "B" or "A".
    /// </summary>
    public static string ToPayFrequencyString(this string frequency)
    {
      switch (frequency)
      {
        case "W": return "Weekly";
        case "2": return "Fortnightly";
        case "4": return "Four Weekly";
        case "M": return "Monthly";
        case "Q": return "Quarterly";
        case "B": return "Bi-Annually";
        case "A": return "Annually";
        default: return frequency;
      }
    }

    /// <summary>
    /// How many tax weeks (weekly codes) or tax months (the others) one period of the frequency
    /// spans.
    /// </summary>
    public static int Interval(this string frequency)
    {
      switch (frequency)
      {
        case "2": return 2;
        case "4": return 4;
        case "Q": return 3;
        case "B": return 6;
        case "A": return 12;
        default: return 1;
      }
    }
  }
}
