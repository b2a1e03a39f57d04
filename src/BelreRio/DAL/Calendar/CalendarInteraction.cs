/*
 * Declares the operations a calendar backend must provide. Also holds a helper that asks another
 * process, through the named-pipe Caller, to force a refresh.
 */
using System;
using System.Collections.Generic;

using BelreRio.Classes;
using System.Windows;


using System.Xml.XPath;
using BelreRio.DAL.Common;
using HPTouchSmartCalendarNamedPipe;
using BelreRio.Objects;


namespace BelreRio.DAL.Calendar
{
    /// <summary>
    /// Has no shared code; each backend implements all seven members.
    /// </summary>
    public abstract class CalendarInteraction
    {
        public abstract object Authenticate(object Service, string Username, string Password);
        public abstract List<EventObject> GetAllExistingEvents(string WCalFeed);
        public abstract List<EventObject> GetCalFilteredEventsOnRange(DateTime datetimeDateFrom, DateTime datetimeDateTill, EventClass.StatusFilter StatusFilter);
        public abstract List<EventObject> GetDaysFilteredEvents(DateTime dateTimePublishedOn, DateTime dateTimeUpdatedOn);
        public abstract Boolean InsertEvents(List<EventObject> Events, string WCalFeed);
        public abstract Boolean UpdateEvents(List<EventObject> EventList, string WCalFeed);
        public abstract Boolean DeleteEvent(List<string> EventList, string WCalFeed);
    }

    public class ServiceCaller
    {
        /// <summary>
        /// Sends a one-item message. Any failure of SendMessage is swallowed, so the caller never
        /// sees it.
        /// </summary>
        public static void CallServiceForForceRefresh()
        {
            List<string> strData = new List<string>();
            strData.Add("1");

            try
            {
                Caller.SendMessage(strData);
            }
            catch (Exception)
            {
            }
        }
    }
}
