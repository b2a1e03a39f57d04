// Stand-in for Google.GData.Extensions of the Google Data API for .NET, which no registry serves (Google retired
// the GData calendar service): the gd: elements of a calendar event that the calendar's Google sync uses, and no more.
using System;

namespace Google.GData.Extensions
{
    public class ExtendedProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }

        internal ExtendedProperty Copy()
        {
            return (ExtendedProperty)MemberwiseClone();
        }
    }

    public class When
    {
        public When()
        {
        }

        public When(DateTime start, DateTime end, bool allDay)
        {
            StartTime = start;
            EndTime = end;
            AllDay = allDay;
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool AllDay { get; set; }

        internal When Copy()
        {
            return (When)MemberwiseClone();
        }
    }

    public class Where
    {
        public Where()
        {
        }

        // The calendar passes empty rel and label; the stand-in keeps the value only.
        public Where(string rel, string label, string value)
        {
            ValueString = value;
        }

        public string ValueString { get; set; }

        internal Where Copy()
        {
            return (Where)MemberwiseClone();
        }
    }

    public class Who
    {
        public class AttendeeStatus
        {
            public string Value { get; set; }
        }

        public class AttendeeType
        {
            public string Value { get; set; }
        }

        public string ValueString { get; set; }
        public string Email { get; set; }
        public string Rel { get; set; }
        public AttendeeStatus Attendee_Status { get; set; }
        public AttendeeType Attendee_Type { get; set; }

        internal Who Copy()
        {
            Who copy = (Who)MemberwiseClone();
            if (Attendee_Status != null)
                copy.Attendee_Status = new AttendeeStatus { Value = Attendee_Status.Value };
            if (Attendee_Type != null)
                copy.Attendee_Type = new AttendeeType { Value = Attendee_Type.Value };
            return copy;
        }
    }

    public class Reminder
    {
        public enum ReminderMethod
        {
            unspecified,
            alert
        }

        public ReminderMethod Method { get; set; }
        public int Minutes { get; set; }
        public int Hours { get; set; }
        public int Days { get; set; }

        internal Reminder Copy()
        {
            return (Reminder)MemberwiseClone();
        }
    }

    public class Recurrence
    {
        /// <summary>The iCalendar recurrence text (DTSTART, DTEND, RRULE, VTIMEZONE lines).</summary>
        public string Value { get; set; }

        internal Recurrence Copy()
        {
            return (Recurrence)MemberwiseClone();
        }
    }
}
