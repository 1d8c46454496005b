/*
 * Holds a calendar date as separate year, month and day numbers and converts it to and from
 * DateTime, dropping any time of day.
 */
using System;
using System.Xml.Serialization;

namespace QuoteTest.Scripts.Messages
{
    public class ApplicationDefinition
    {

        public class DateMsg
        {
            public int year;
            public int month;
            public int day;

            public DateTime ToDateTime()
            {
                // Throws ArgumentOutOfRangeException for impossible values, including an unset
                // message whose fields are all 0.
                return new DateTime(year, month, day);
            }

            public static DateMsg FromDate(DateTime dateTime)
            {
                return new DateMsg()
                {
                    year = dateTime.Year,
                    month = dateTime.Month,
                    day = dateTime.Day,
                };
            }
        }
    }
}
