/*
 * Converts a Hijri date, given as text or as numbers, into a formatted Gregorian date string; the
 * text overload splits the date and passes the parts to the numeric overload.
 */
using System;
using System.Globalization;

namespace GALBENO.SELRODEX.Smartcard.GCC.KSA
{
    //Convert Hijri to Gregorian Date
    public static class HijiriToGregroianConverter
    {
        private static CultureInfo arCulInfo = new CultureInfo("ar-SA");
        private static CultureInfo enCulInfo = new CultureInfo("En-GB");
        private static HijriCalendar hijriCalendar = new HijriCalendar();

        public static string ConvertHijriToGregroian(string HijriDate, string DateFormat)
        {
            // Fixed positions, e.g. "15/09/1445" gives day 15, month 9, year 1445; the separators
            // are not checked.
            int Day= int.Parse(HijriDate.Substring(0, 2));
            int Month = int.Parse(HijriDate.Substring(3, 2));
            int Year = int.Parse(HijriDate.Substring(6, 4));

            return ConvertHijriToGregroian(Year,Month,Day,DateFormat);
        }
        public static string ConvertHijriToGregroian(int Year, int Month, int Day, string DateFormat)
        {
            // Values are read as Hijri; invalid ones throw ArgumentOutOfRangeException.
            DateTime dt = new DateTime(Year, Month, Day, hijriCalendar);

            // The en-GB culture formats in the Gregorian calendar.
            return dt.ToString(DateFormat,enCulInfo.DateTimeFormat);
        }
    }
}
