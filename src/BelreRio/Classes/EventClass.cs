/*
 * Sits between the calendar screens and the shared AppInteraction singleton: most public methods
 * forward their arguments to the matching method there. Any exception is logged through
 * ExceptionLogger and turned into null, false or -1 instead of being thrown. Two filters split an
 * event list in memory by all-day and date-span rules without calling the store. A successful
 * insert or delete of an event type re-reads the type list into the CommonDataFunctions cache.
 * CreateNewEvent builds an unsaved event with quarter-hour-rounded times and fixed defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

using Microsoft.Win32;
using System.Xml;
using System.Xml.Serialization;

using BelreRio.DAL.Calendar;
using BelreRio.DAL.Common;
using BelreRio.Objects;
using LorvoVan.Common;

namespace BelreRio.Classes
{   
    public class EventClass
    {
        /// <summary>
        /// Both singletons are taken when the object is built. Each forwarded call below goes
        /// through objAppInteraction. CommonDataFunctionObject holds the cached event type list
        /// that is replaced after type changes.
        /// </summary>
        AppInteraction objAppInteraction = AppInteraction.Instance;
        CommonDataFunctions CommonDataFunctionObject = CommonDataFunctions.Instance;

        /// <summary>
        /// Passed unchanged to AppInteraction.GetEvents, which decides how each value orders or
        /// filters the result.
        /// </summary>
        public enum OrderBy
        {
            PublishDate = 0, 
            UpdateDate = 1, 
            None = 2
        };

        public enum RepeatFilter
        {
            MultiDayEvents = 0, 
            SingleDayEvents = 1, 
            None = 2
        };

        public enum RecurringFilter
        {
            RecurringEvents = 0, 
            NonRecurringEvents = 1, 
            None = 2
        };

        public enum AllDayFilter
        {
            AllDayEvents = 0, 
            TimeSlotEvents = 1, 
            None = 2
        };

        /// <summary>
        /// The three combined members each pair two of the first three statuses; None is last, as
        /// in the other filter enums.
        /// </summary>
        public enum StatusFilter
        {
            NewEvents = 0,
            UpdatedEvents = 1,
            DeletedEvents = 2,
            NewUpdated = 3,
            NewDeleted = 4,
            UpdatedDeleted = 5,
            None = 6
        };             

        /// <summary>
        /// Every filter is forwarded as given. A failure in the store is logged and comes back as
        /// null, so callers must tell null apart from an empty list.
        /// </summary>
        public List<EventObject> GetEvents(DateTime StartDate, DateTime EndDate, OrderBy OrderBy, int Count, RepeatFilter RepeatFilter, StatusFilter StatusFilter, RecurringFilter RecurringFilter, AllDayFilter AllDayFilter,string Author)
        {
            try
            {
                return objAppInteraction.GetEvents(StartDate, EndDate, OrderBy, Count, RepeatFilter, StatusFilter, RecurringFilter, AllDayFilter, Author);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Keeps events that are all-day or that span more than one calendar date. An event ending
        /// exactly at midnight on the day after it starts counts as belonging to its first day. A
        /// null list throws inside the try and yields null after logging.
        /// </summary>
        public List<EventObject> FilterAllDayMultiDayEvents(List<EventObject> EventList)
        {
            int noOfDays = 0;
            List<EventObject> filterData;
            Boolean flagmultiday = false;

            try
            {
                noOfDays = 0;
                filterData = new List<EventObject>();
                foreach (EventObject localevent in EventList)
                {
                    flagmultiday = false;
                    // Compares calendar dates only, so events that start and end on one date never
                    // reach the span test.
                    if (localevent.Date_To.Date.CompareTo(localevent.Date_From.Date) != 0)
                    {
                        // Days is counted between midnights, so the time of day does not change
                        // it.
                        noOfDays = localevent.Date_To.Date.Subtract(localevent.Date_From.Date).Days;
                        // Taken together, the three clauses reject only the case noOfDays == 1
                        // with an end time of 0000. Example: 22:00 to 00:00 the next day gives 1
                        // and 0000, so the flag stays false. 22:00 to 01:00 the next day gives 1
                        // and 0100, so it is set. An end at 00:00 two days later gives 2, so it is
                        // set.
                        if ((noOfDays != 1 && localevent.Date_To.ToString("HHmm") != "0000")
                            || (noOfDays == 1 && localevent.Date_To.ToString("HHmm") != "0000")
                            || (noOfDays != 1 && localevent.Date_To.ToString("HHmm") == "0000"))
                        {
                            flagmultiday = true;
                        }
                    }
                    if (localevent.IsAllDay || flagmultiday)
                    {
                        filterData.Add(localevent);
                    }
                }
                return filterData;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Keeps timed events whose start and end fall on the same calendar date. All-day events
        /// and any event whose end date differs from its start date are left out. A null list is
        /// logged and yields null.
        /// </summary>
        public List<EventObject> FilterSingleDayEvents(List<EventObject> EventList)
        {
            try
            {
                bool flag;
                List<EventObject> filterData = new List<EventObject>();
                foreach (EventObject localevent in EventList)
                {
                    flag = (localevent.Date_To.Date.CompareTo(localevent.Date_From.Date) == 0) ? false : true;
                    if (localevent.IsAllDay == false && flag == false)
                    {
                        filterData.Add(localevent);
                    }
                }
                return filterData;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// A failed lookup is logged and yields null.
        /// </summary>
        public EventObject GetEventById(string EventId)
        {
            try
            {
                return objAppInteraction.GetEventById(EventId);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        public List<EventObject> GetAppFilteredEventsOnRange(DateTime datetimeDateFrom, DateTime datetimeDateTill, StatusFilter StatusFilter)
        {
            try
            {
                return objAppInteraction.GetAppFilteredEventsOnRange(string.Empty);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so the caller gets no sign that the write failed.
        /// </summary>
        public void WriteToXML(List<EventObject> Events)
        {
            try
            {
                objAppInteraction.WriteToXML(Events);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Single-event overload with the same log-and-swallow handling.
        /// </summary>
        public void WriteToXML(EventObject Event)
        {
            try
            {
                objAppInteraction.WriteToXML(Event);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// false covers both a false result from the store and a thrown exception; the caller
        /// cannot tell them apart.
        /// </summary>
        public bool InsertDeletedEvent(EventObject objEvent)
        {
            try
            {
                return objAppInteraction.InsertDeletedEvent(objEvent);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Passes null as InsertEvent's second argument. DeleteEvent below instead lets the caller
        /// supply the XmlDocument.
        /// </summary>
        public bool InsertEvent(EventObject objEvent)
        {
            try
            {
                return objAppInteraction.InsertEvent(objEvent, null);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns nothing, so a failed delete is visible only in the log.
        /// </summary>
        public void DeleteEvent(EventObject objEvent, XmlDocument xmlDoc)
        {
            try
            {
                objAppInteraction.DeleteEvent(objEvent, xmlDoc);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }        

        /// <summary>
        /// null on failure.
        /// </summary>
        public List<string> GetDeletedEventID(string Id)
        {
            try
            {
                return objAppInteraction.GetDeletedEventIDs(Id);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// The e-mail methods here are keyed by event id and map failures to false or null, like
        /// the rest of the class.
        /// </summary>
        public bool DeleteEmailAddress(String strEmailAddress, String EventId)
        {
            try
            {
                return objAppInteraction.DeleteEmailAddress(strEmailAddress,EventId);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        public List<EmailObject> GetEmailAddresses(String EventId)
        {
            try
            {
                return objAppInteraction.GetEmailAddresses(EventId);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        public bool SaveEmailaddress(List<EmailObject> LstEmail, String EventId)
        {
            try
            {
                return objAppInteraction.SaveEmailaddress(LstEmail, EventId);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        public List<EventTypeObject> GetEventType()
        {
            try
            {
                return objAppInteraction.GetEventType();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// The cached list in CommonDataFunctions is replaced only when the insert reports success.
        /// If re-reading the list throws, the method returns false even though the insert itself
        /// went through.
        /// </summary>
        public bool InsertEventType(EventTypeObject newEventType)
        {
            try
            {
                bool return_ = objAppInteraction.InsertEventType(newEventType);
                if (return_)
                {
                    CommonDataFunctionObject.EventTypeObjectList = objAppInteraction.GetEventType();
                }
                return return_;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// -1 signals failure, so callers must check for it before using the id.
        /// </summary>
        public long GetNewEventTypeID()
        {
            try
            {
                return objAppInteraction.GetNewEventTypeID();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return -1;
            }
        }

        /// <summary>
        /// Same refresh-on-success rule as InsertEventType.
        /// </summary>
        public bool DeleteEventType(EventTypeObject EventTypeItem)
        {
            try
            {
                bool return_ = objAppInteraction.DeleteEventType(EventTypeItem);
                if (return_)
                {
                    CommonDataFunctionObject.EventTypeObjectList = objAppInteraction.GetEventType();
                }
                return return_;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        #region date format
        /// <summary>
        /// Builds a new, unsaved event for the given range. The result is null if any step throws,
        /// for example when Convert.ToDateTime cannot parse the built text or the
        /// ET_DefaultEventType resource is missing.
        /// </summary>
        public EventObject CreateNewEvent(DateTime StartDateTime, DateTime EndDateTime)
        {
            CommonDataFunctions commonDataFunctions = CommonDataFunctions.Instance;
            FormatConversion formatConversion = FormatConversion.Instance;

            EventObject localEvent = new EventObject();
            try
            {
                string strStartDate = string.Empty;
                string strEndDate = string.Empty;
                string strStartTime = string.Empty;
                string strEndTime = string.Empty;             

                int minutes = StartDateTime.Minute;
                // Leaves minutes % 15, the distance past the last quarter hour. Example: a start
                // of 10:37 gives 37 - 2 * 15 = 7.
                minutes -= (minutes / 15) * 15;

                #region Time
                if (StartDateTime.ToString() != "")
                {
                    // Subtracting that remainder rounds the start down, so 10:37 becomes 10:30.
                    strStartTime = StartDateTime.AddMinutes(-1 * minutes).ToString("HH:mm");
                }
                else
                {
                    strStartTime = DateTime.Now.AddMinutes(-1 * minutes).ToString("HH:mm");
                }
                if (EndDateTime.ToString() != "")
                {
                    // The end is shifted by the start's remainder, not its own, so the length is
                    // kept. With start 10:37 and end 11:37 the event becomes 10:30 to 11:30; an
                    // end of 11:52 would become 11:45.
                    strEndTime = EndDateTime.AddMinutes(-1 * minutes).ToString("HH:mm");
                }
                else
                {
                    strEndTime = DateTime.Now.AddHours(1).AddMinutes(-1 * minutes).ToString("HH:mm");
                }
                #endregion

                #region Date
                // Dates come from the original arguments and are joined with the rounded times
                // below.
                strStartDate = StartDateTime.ToString("yyyy-MM-dd");
                strEndDate = EndDateTime.ToString("yyyy-MM-dd");
                #endregion

                localEvent.Id = commonDataFunctions.GetNewEventId();
                localEvent.Title = "";
                localEvent.Description = "";
                localEvent.Time_From = strStartTime;
                localEvent.Time_To = strEndTime;

                // Rebuilds each DateTime from yyyy-MM-dd and HH:mm text, which also drops seconds.
                // Convert.ToDateTime parses with the current culture.
                localEvent.Date_From = Convert.ToDateTime(strStartDate + " " + strStartTime);
                localEvent.Date_To = Convert.ToDateTime(strEndDate + " " + strEndTime);
                localEvent.EventColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
                localEvent.EventType = System.Windows.Application.Current.FindResource("ET_DefaultEventType").ToString();
                localEvent.EventTypeId = 7;
                localEvent.IsAllDay = false;
                localEvent.EventUIType = EventObject.EventUITypes.SingleDayEvent;
                localEvent.IsRecurring = false;
                localEvent.Repeat = formatConversion.GetEventRepetition("None");
                localEvent.Reminder = "None";
                localEvent.UserEmailList = "None";
                localEvent.UserEmailListWithAttachment = String.Empty;
                localEvent.EventState = EventObject.EventStates.NewEvent;
                localEvent.Updated = DateTime.Now;
                // Published is stamped with the current time only while it still equals the
                // current calendar's earliest supported date.
                if (localEvent.Published == System.Globalization.CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                {
                    localEvent.Published = DateTime.Now;
                }
                localEvent.GoogleId = "None";
                localEvent.Uri = "None";
                localEvent.Where = "Anonymous Location";
                localEvent.VistaCalendarId = "None";
                // The time zone fields are fixed values and are not read from the machine's
                // settings.
                localEvent.TimeZone = "Asia/Calcutta";
                localEvent.TimeZoneName = "IST";
                localEvent.ZoneOffset = "+0530";
                localEvent.Slot = 1;
                localEvent.AlarmId = String.Empty;
            }
            catch (Exception ex)
            {
                localEvent = null;
                ExceptionLogger.AppendToLog(ex);
            }
            return localEvent;
        }
        #endregion

        /// <summary>
        /// Unlike the methods above, this has no try/catch, so a store failure reaches the caller.
        /// It also leaves the CommonDataFunctions cache unchanged.
        /// </summary>
        public List<EventTypeObject> RefreshEventTypeList()
        {
            return objAppInteraction.GetEventType();
        }
    }
}
