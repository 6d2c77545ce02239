/*
 * Date helpers built around tax years that run from 6 April to 5 April and are named by the year
 * they start in, plus small day, week and month helpers. The tax-year start, end, week and range
 * methods all go through TaxYear and TaxYearStartDate.
 */
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Extensions
{
  public static class DateExtensions
  {
    public static int TaxYear(this DateTime date)
    {
      var taxYear = new DateTime(date.Year, 4, 6);

      // The comparison includes the time of day: 5 April 2021 gives 2020, and 6 April 2021 at
      // midnight gives 2021.
      if (date < taxYear)
        taxYear = taxYear.AddYears(-1);

      return taxYear.Year;
    }

    public static DateTime TaxWeekStartDate(this int taxYear, int week = 1)
    {
      // Week 1 starts on 6 April itself, so week 3 of 2021 starts on 20 April 2021.
      return taxYear.TaxYearStartDate().AddWeeks(week - 1);
    }

    public static DateTime TaxYearStartDate(this int taxYear)
    {
      return new DateTime(taxYear, 4, 6);
    }

    public static DateTime TaxYearStartDate(this DateTime date)
    {
      return date.TaxYear().TaxYearStartDate();
    }

    public static DateTime TaxYearEndDate(this int taxYear)
    {
      return new DateTime(taxYear + 1, 4, 5);
    }

    public static DateTime TaxYearEndDate(this DateTime date)
    {
      return date.TaxYear().TaxYearEndDate();
    }

    public static CommonDateRange TaxYearRange(this DateTime date)
    {
      int taxYear = date.TaxYear();

      return new CommonDateRange(taxYear.TaxYearStartDate(), taxYear.TaxYearEndDate());
    }

    public static DateTime PreviousDay(this DateTime date)
    {
      return date.AddDays(-1);
    }

    public static DateTime NextDay(this DateTime date)
    {
      return date.AddDays(1);
    }

    public static DateTime AddWeeks(this DateTime date, int value)
    {
      return date.AddDays(value * 7);
    }

    public static int DaysInMonth(this DateTime date)
    {
      return DateTime.DaysInMonth(date.Year, date.Month);
    }

    public static bool BetweenDays(this DateTime date, DayOfWeek firstDay = DayOfWeek.Monday, DayOfWeek lastDay = DayOfWeek.Friday)
    {
      var first = (int)firstDay;
      var last = (int)lastDay;
      var value = (int)date.DayOfWeek;

      // When the range wraps past Saturday, a day qualifies if it is on or after first or on or
      // before last. So Friday to Monday accepts Sunday (0) but not Wednesday (3).
      if (first <= last)
        return (first <= value && !(last < value));
      else
        return (first <= value || !(value > last));
    }

    public static DateTime LastDayOfMonth(this DateTime date, DayOfWeek firstWorkDay = DayOfWeek.Sunday, DayOfWeek lastWorkDay = DayOfWeek.Saturday)
    {
      var lastDate = new DateTime(date.Year, date.Month, date.DaysInMonth());

      // Steps back one day at a time until the date is inside the range. The default Sunday to
      // Saturday accepts any day. With Monday to Friday, a month ending on Sunday the 31st gives
      // Friday the 29th.
      while (!lastDate.BetweenDays(firstWorkDay, lastWorkDay))
        lastDate = lastDate.AddDays(-1);

      return lastDate;
    }

    public static DateTime? ConvertToNullable(this DateTime date)
    {
      return (date > DateTime.MinValue) ? date : new DateTime?();
    }

    public static bool IsMinValue(this DateTime input)
    {
      return input.Date == DateTime.MinValue.Date;
    }

    public static bool IsNotMinValue(this DateTime input)
    {
      return !IsMinValue(input);
    }

    public static bool IsMinValue(this DateTime? input)
    {
      // Reads Value, so a null input throws InvalidOperationException.
      return input.Value.Date == DateTime.MinValue.Date;
    }

    public static bool IsPopulatedAndInThePast(this DateTime input)
    {
      return (input.IsNotMinValue() && (input < DateTime.Today));
    }


  }
}
