using System;
using System.Collections.Generic;
using BelreRio.Objects;
using LorvoVan.Common;

namespace BelreRioCalendar.Objects
{
    /// <summary>
    /// Object to store Event By Dates
    /// </summary>
    public class EventPerDateEx
    {
        /// <summary>
        /// Running total of events added through either Add overload. Assigning EventList or
        /// EventListAllDay directly leaves it unchanged.
        /// </summary>
        public int ListEventCount;


        public List<EventPerDates> _eventList;
        /// <summary>
        /// List Of "EventPerDates" object
        /// </summary>
        public List<EventPerDates> EventList
        {
            get { return _eventList;}
            set { _eventList = value; }
        }



        private List<EventPerDates> _eventListAllDay;
        /// <summary>
        /// List Of "EventPerDates" object
        /// </summary>
        public List<EventPerDates> EventListAllDay
        {
            get { return _eventListAllDay; }
            set { _eventListAllDay = value; }
        }

        /// <summary>
        /// /Constructor
        /// </summary>
        public EventPerDateEx()
        {
            EventList = new List<EventPerDates>();
            EventListAllDay = new List<EventPerDates>();
        }

        /// <summary>
        /// Adds "EventObject" object in the existing list
        /// </summary>
        /// <param name="eventPerDates"></param>
        /// <param name="objEvent"></param>
        public void Add(EventPerDates eventPerDates, EventObject objEvent)
        {
            try
            {
                // The count rises by one even when eventPerDates is not in EventList. A null
                // eventPerDates throws before the increment, so the count stays as it was.
                eventPerDates.Add(objEvent);
                this.ListEventCount++;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller gets no signal.
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        ///  /// Adds "EventObject" object in the existing list
        /// </summary>
        /// <param name="Event"></param>
        public void Add(EventPerDates Event)
        {
            try
            {
                // Only EventList receives the entry; EventListAllDay is filled only by assignment.
                _eventList.Add(Event);
                // Adds the entry's event count as it is now. Events later added to that entry
                // directly are not counted.
                this.ListEventCount += Event.lstEvents.Count;
            }
            catch (Exception ex)
            {

                ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
