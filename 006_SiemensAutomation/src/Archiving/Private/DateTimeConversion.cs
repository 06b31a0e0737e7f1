/*
 * Decodes packed DOS date and time values, as stored in zip entries, into a DateTime whose seconds
 * have two-second resolution.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
  internal static class DateTimeConversion
  {
    internal static DateTime ToDateTime( ulong dosDate )
    {
      // The high 16 bits hold the date and the low 16 bits the time.
      return ToDateTime( (int) ( dosDate >> 16 ), (int) ( dosDate & 0xffff ) );
    }

    internal static DateTime ToDateTime( int date, int time )
    {
      // Date bits 9 and up give the year since 1980, bits 5-8 the month and bits 0-4 the day. Time
      // bits 11 and up give the hour, bits 5-10 (mask 2016) the minute, and bits 0-4 half the
      // seconds. A zero month or day makes the DateTime constructor throw.
      return new DateTime( ( date >> 9 ) + 1980,
                           ( ( date >> 5 ) & 15 ),
                           ( date & 31 ),
                           ( time >> 11 ),
                           ( ( time & 2016 ) >> 5 ),
                           ( ( time & 31 ) * 2 ) );
    }
  }
}
