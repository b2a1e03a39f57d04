/*
 * Pairs a list of dates with a list of events. Both lists start null and are only replaced whole
 * through their setters, and nothing here links a date to its events.
 */
using System;
using System.Collections.Generic;
using BelreRio.Objects;

namespace BelreRioCalendar.Objects
{
    public class DateEventsObject
    {
        private List<DateTime> _date;
        private List<EventObject> _events;

        public List<DateTime> CalDates
        {
            get { return _date; }
            set { _date = value; }
        }

        public List<EventObject> Events
        {
            get { return _events; }
            set { _events = value; }
        }
    }
}
