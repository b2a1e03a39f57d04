/*
 * Checks FormatConversion mappings between reminder option names, minute counts, Windows and
 * Google calendar trigger strings, repetition names, and the day span of a repeat period.
 */
using BelreRio.DAL.Calendar;
using BelreRio.Objects;
using Xunit;

namespace BelreRioCalendar.Tests
{
    public class FormatConversionTests
    {
        private readonly FormatConversion formatConversion = FormatConversion.Instance;

        [Fact]
        public void ReminderOptionsAndMinutesConvertBothWays()
        {
            Assert.Equal(120, formatConversion.ConvertToReminderMinutes("Hours_2"));
            Assert.Equal("Hours_2", formatConversion.ConvertToReminder(120));
            // OnDate maps to -128 and a name with no matching option maps to -64. A minute count
            // with no option, such as 7, maps back to None.
            Assert.Equal(-128, formatConversion.ConvertToReminderMinutes("OnDate"));
            Assert.Equal("OnDate", formatConversion.ConvertToReminder(-128));
            Assert.Equal(-64, formatConversion.ConvertToReminderMinutes("Minutes_7"));
            Assert.Equal("None", formatConversion.ConvertToReminder(7));
        }

        [Fact]
        public void ReminderOptionsBecomeWindowsAndGoogleCalendarTriggers()
        {
            // Windows triggers are duration text, with hours and minutes after T and weeks without
            // it. OnDate has no duration and gives null.
            Assert.Equal("PT2H", formatConversion.ConvertToWCalReminder("Hours_2"));
            Assert.Equal("P1W", formatConversion.ConvertToWCalReminder("Weeks_1"));
            Assert.Equal("PT45M", formatConversion.ConvertToWCalReminder("Minutes_45"));
            Assert.Equal(EventObject.ReminderBefore.Minutes_45, formatConversion.GetEventReminder("PT45M"));
            Assert.Null(formatConversion.ConvertToWCalReminder("OnDate"));
            // The Google form is an eight-digit hex minute count: 0x3c is 60 for one hour, and
            // 0x2760 is 10080 for one week.
            Assert.Equal("0x0000003c", formatConversion.ConvertToGCalReminder("Hours_1"));
            Assert.Equal("0x00002760", formatConversion.ConvertToGCalReminder("Weeks_1"));
        }

        [Fact]
        public void RepetitionIsReadAndSpansItsPeriod()
        {
            Assert.Equal(EventObject.Repetition.WEEKLY, formatConversion.GetEventRepetition("Weekly"));
            Assert.Equal(EventObject.Repetition.NONE, formatConversion.GetEventRepetition("Fortnightly"));
            // 2028 is a leap year, so February gives a monthly span of 29 days and a yearly span
            // of 366. NONE spans 0.
            Assert.Equal(7, formatConversion.RepeatDaysRange(EventObject.Repetition.WEEKLY, 2, 2028));
            Assert.Equal(29, formatConversion.RepeatDaysRange(EventObject.Repetition.MONTHLY, 2, 2028));
            Assert.Equal(366, formatConversion.RepeatDaysRange(EventObject.Repetition.YEARLY, 2, 2028));
            Assert.Equal(0, formatConversion.RepeatDaysRange(EventObject.Repetition.NONE, 2, 2028));
        }
    }
}
