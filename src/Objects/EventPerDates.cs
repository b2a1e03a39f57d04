using System;
using System.Collections.Generic;
using BelreRio.Objects;
using LorvoVan.Common;



namespace BelreRioCalendar.Objects
{
    /// <summary>
    /// Object to store all events per date
    /// </summary>
    public class EventPerDates
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EventPerDates()
        {
            // Defaults to the current local date and time of day until the caller sets a date.
            EventDate = DateTime.Now;
            lstEvents = new List<EventObject>();
        }

     
        private DateTime _EventDate;
        /// <summary>
        /// Event Date
        /// </summary>
        public DateTime EventDate
        {
            get { return _EventDate; }
            set { _EventDate = value; }
        }

        private List<BelreRio.Objects.EventObject> _lstEvents;
        /// <summary>
        /// "EventObject" List
        /// </summary>
        public List<BelreRio.Objects.EventObject> lstEvents
        {
            get { return _lstEvents; }
            set { _lstEvents = value; }
        }



        /// <summary>
        /// Counts only events added through Add. Replacing lstEvents or adding to it directly
        /// leaves this unchanged, so it can differ from lstEvents.Count.
        /// </summary>
        public int ListEventCount;

        /// <summary>
        /// This is used to add event in the corresponding date
        /// </summary>
        /// <param name="Event"></param>
        public void Add(EventObject Event)
        {
            try
            {
                this.lstEvents.Add(Event);
                // If lstEvents was set to null, the exception is logged and this increment is
                // skipped.
                this.ListEventCount++;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
