/*
 * Works out the first date shown for a week or month view and fetches calendar events for a date
 * range, either as event objects, as XML, as reminders, or from EventsCache grouped by day. Event
 * and reminder queries go through the shared AppInteraction instance with no ordering or filters,
 * while the week, month and interactive views read from EventsCache. Most methods wrap a single
 * call in try/catch, log failures through ExceptionLogger, and return null (or, for GetStartDate,
 * the input date). The current culture calendar's MinSupportedDateTime marks a date that has not
 * been set. The week view also removes events that the cache lists under more than one day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelreRioCalendar.Objects;
using LorvoVan.Common;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Xml.Serialization;
using System.Xml;
using BelreRio.Objects;
using BelreRio.CommonControl;
using BelreRio.DAL.Calendar;
namespace LorvoVan.BLL
{
    public class CalendarDesign
    {
        /// <summary>
        /// Single AppInteraction instance that every event, reminder and XML conversion call in
        /// this class goes through.
        /// </summary>
        BelreRio.DAL.Calendar.AppInteraction objAppInteraction = BelreRio.DAL.Calendar.AppInteraction.Instance;
        /// <summary>
        /// View kinds used by the static GetStartDate; the instance overload takes the same choice
        /// as the strings "week" or "month".
        /// </summary>
        public enum CalendarViews
        {
            MonthView,
            WeekView
        }

        /// <summary>
        /// Gets the Start-date based on Date given and on current culture
        /// </summary>
        /// <param name="date"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static DateTime GetStartDate(DateTime date, CalendarViews view)
        {
            // DayOfWeek counts Sunday as 0 through Saturday as 6. With a Monday-first culture (1)
            // and a Sunday date (0), the first branch subtracts 7 - 1 + 0 = 6 days and gives the
            // previous Monday. A Wednesday (3) subtracts 3 - 1 = 2 days. The week result keeps the
            // input's time of day, while the month result is midnight on day 1.
            try
            {
                if (view == CalendarViews.WeekView)
                {
                    int currentday = Convert.ToInt32(date.DayOfWeek);
                    int firstdayofweek = Convert.ToInt32(DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek);
                    if (firstdayofweek > currentday)
                    {
                        return date.AddDays(-(7 - firstdayofweek + currentday));
                    }
                    else
                    {
                        return date.AddDays(-(currentday - firstdayofweek));
                    }
                }
                else if (view == CalendarViews.MonthView)
                {
                    return new DateTime(date.Year, date.Month, 1);
                }
                // Reached only by an enum value other than the two views, such as a cast integer;
                // the date is returned unchanged.
                return date;
            }
            catch (Exception ex)
            {
                // On failure the input date is logged and returned, so callers always get a usable
                // date and never null.
                ExceptionLogger.AppendToLog(ex);
                return date;
            }
        }

        /// <summary>
        /// Gets Start-Date based on Date and on current culture
        /// </summary>
        /// <param name="date"></param>
        /// <param name="view">Manual view</param>
        /// <returns></returns>
        public DateTime GetStartDate(DateTime date, string view)
        {
            try
            {
                // The comparison ignores case, so "Week" and "WEEK" both match. A null view throws
                // inside the try, which logs it and returns the date unchanged. Any other string
                // also returns the date unchanged.
                if (view.ToLower().CompareTo("week") == 0)
                {
                    int currentday = Convert.ToInt32(date.DayOfWeek);
                    int firstdayofweek = Convert.ToInt32(DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek);
                    if (firstdayofweek > currentday)
                    {
                        return date.AddDays(-(7 - firstdayofweek + currentday));
                    }
                    return date.AddDays(-(currentday - firstdayofweek));
                }
                if (view.ToLower().CompareTo("month") == 0)
                {
                    return new DateTime(date.Year, date.Month, 1);
                }
                return date;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return date;
            }
        }


        /// <summary>
        /// Get day View of Events
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public DateEventsObject GetDayView(DateTime DateFrom, DateTime DateTo, int count)
        {
            try
            {
                // Only delegates, so the range rules of GetRangeView apply, including null when
                // DateFrom is the unset marker.
                return GetRangeView(DateFrom, DateTo,count);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Get day View of Events in XML
        /// </summary>
        /// <param name="Date"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public XmlDocument GetDayViewXmlDocument(DateTime Date, int count)
        {
            try
            {
                
                // The same date is passed as both ends, so the range covers that one day.
                return GetRangeViewXmlDocument(Date, Date, count);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Get day View of Event Reminders in XML
        /// </summary>
        /// <param name="StartDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public XmlDocument GetReminderEventXmlDocument(System.DateTime StartDate, System.DateTime EndDate, int count)
        {
            try
            {

                return GetReminderXmlDocument(StartDate, EndDate, count );
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        public System.Collections.Generic.List<BelreRio.Objects.EventObject> ConvertXMLToEvent(XmlNodeList NodeList)
        {
            try
            {
                // Turns the XML event nodes into EventObject instances through AppInteraction;
                // returns null if the conversion throws.
                return objAppInteraction.ConvertXMLtoEventObject(NodeList);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Get Events from DateRange
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <returns></returns>
        public DateEventsObject GetRangeView(DateTime DateFrom, DateTime DateTo,int count)
        {
            try
            {
                // The current calendar's MinSupportedDateTime stands for an unset date. An unset
                // start gives null instead of an empty result.
                if (DateFrom != CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                {
                    DateEventsObject objEvents = new DateEventsObject();
                    List<DateTime> lstDates = new List<DateTime>();
                    if (DateTo != CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                    {
                        // Builds one entry per calendar day, counting both ends. From 1 March
                        // 10:00 to 3 March 08:00, the Date parts differ by 2 days, so i runs 0 to
                        // 2 and gives three entries. Each entry keeps DateFrom's 10:00 time. If
                        // DateTo is before DateFrom, the difference is negative, the list stays
                        // empty, and events are still fetched.
                        TimeSpan span = DateTo.Date.Subtract(DateFrom.Date);
                        int dateDiff = Convert.ToInt32(span.TotalDays);
                        DateTime calDate = DateFrom;
                        for (int i = 0; i <= dateDiff; i++)
                        {
                            lstDates.Add(calDate.AddDays(i));
                        }
                        // Passes no ordering or filters; count is forwarded as given.
                        objEvents.Events = objAppInteraction.GetEvents(DateFrom, DateTo, BelreRio.Classes.EventClass.OrderBy.None, count, BelreRio.Classes.EventClass.RepeatFilter.None, BelreRio.Classes.EventClass.StatusFilter.None, BelreRio.Classes.EventClass.RecurringFilter.None, BelreRio.Classes.EventClass.AllDayFilter.None, string.Empty);
                        objEvents.CalDates = lstDates;
                    }
                    else
                    {
                        // An unset end gives a one-day date list, and the unset marker itself is
                        // passed on as the end date for the fetch.
                        lstDates.Add(DateFrom);
                        objEvents.Events = objAppInteraction.GetEvents(DateFrom, CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime, BelreRio.Classes.EventClass.OrderBy.None, count, BelreRio.Classes.EventClass.RepeatFilter.None, BelreRio.Classes.EventClass.StatusFilter.None, BelreRio.Classes.EventClass.RecurringFilter.None, BelreRio.Classes.EventClass.AllDayFilter.None, string.Empty);
                        objEvents.CalDates = lstDates;
                    }
                    return objEvents;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Get Events of Medium Mode
        /// </summary>
        /// <param name="StartDate"></param>
        /// <param name="Count"></param>
        /// <returns></returns>
        public List<EventObject> GetEventforMediumView(DateTime StartDate, int Count)
        {
            try
            {
                // Fetches up to Count events starting at StartDate through AppInteraction; returns
                // null if the call throws.
                return objAppInteraction.FetchEvents(StartDate, Count);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }

        }
        
        /// <summary>
        /// Get Events from DateRange in XML
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <returns></returns>
        public XmlDocument GetRangeViewXmlDocument(DateTime DateFrom, DateTime DateTo, int count)
        {
            try
            {
                // Same unset-end handling as GetRangeView, but with no check on DateFrom, so an
                // unset start is passed on unchanged.
                if (DateTo != CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                {
                    return objAppInteraction.GetEventsXML(DateFrom, DateTo, BelreRio.Classes.EventClass.OrderBy.None, count, BelreRio.Classes.EventClass.RepeatFilter.None, BelreRio.Classes.EventClass.StatusFilter.None, BelreRio.Classes.EventClass.RecurringFilter.None, BelreRio.Classes.EventClass.AllDayFilter.None, string.Empty);
                }
                else
                {
                    return objAppInteraction.GetEventsXML(DateFrom, CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime, BelreRio.Classes.EventClass.OrderBy.None, count, BelreRio.Classes.EventClass.RepeatFilter.None, BelreRio.Classes.EventClass.StatusFilter.None, BelreRio.Classes.EventClass.RecurringFilter.None, BelreRio.Classes.EventClass.AllDayFilter.None, string.Empty);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Get Events Reminder from DateRange in XML
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <returns></returns>
        public XmlDocument GetReminderXmlDocument(DateTime DateFrom, DateTime DateTo, int count)
        {
            try
            {
                if (DateTo != CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                {
                    // The reminder query receives only the two dates.
                    return objAppInteraction.GetEventReminderXML(DateFrom, DateTo);
                }
                else
                {

                    return objAppInteraction.GetEventReminderXML(DateFrom, CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        public List<EventPerDates> GetEventsCurrentDayView(DateTime startDate, DateTime EndDdate, BelreRio.CommonControl.EventsCache.CalendarView view)
        {            
            // Has no try/catch, so exceptions reach the caller. The week and month methods below
            // call it inside their own try blocks.
            return EventsCache.GetEventsForStartEndDateFromeventsForCurrPreNextMonth(startDate, EndDdate, view);
        }

        public List<EventObject> GetEventsForWeekView(DateTime DateFrom, DateTime DateTo)
        {
            try
            {
                // Asks the cache using the MonthView setting even though this builds the week
                // list.
                List<EventPerDates> lstEvents = GetEventsCurrentDayView(DateFrom, DateTo, BelreRio.CommonControl.EventsCache.CalendarView.MonthView);
                if (lstEvents == null)
                    return null;
                List<EventObject> lstAllEvents = new List<EventObject>();
                foreach (EventPerDates oEvent in lstEvents)
                {
                    foreach (EventObject item in oEvent.lstEvents)
                    {
                        // An event ending at 23:59 is moved one minute later to 00:00 the next
                        // day. For example, 5 March 23:59 becomes 6 March 00:00. This happens
                        // before the duplicate check, so comparisons use the adjusted end.
                        if (item.Date_To.ToString("HHmm") == "2359")
                        {
                            item.Date_To = item.Date_To.AddMinutes(1);
                        }
                        // Only multi-day events and all-day events that do not repeat daily can be
                        // listed under several days, so only these go through the duplicate check.
                        // All other events are added once for every day entry they appear under.
                        // The comparisons match enum names exactly, including the "MUltiDayEvent"
                        // spelling.
                        if (item.EventUIType.ToString() == "MUltiDayEvent" || (item.Repeat.ToString().ToLowerInvariant() != "daily" && item.EventUIType.ToString() == "AllDayEvent"))
                        {
                            bool isSame = false;
                            // Scans every event collected so far, so the cost grows with the
                            // square of the event count.
                            foreach (EventObject objNewEvent in lstAllEvents)
                            {
                                if (objNewEvent.Id == item.Id)
                                {
                                    // A non-repeating event with an Id already collected counts as
                                    // a duplicate and is dropped.
                                    if (item.Repeat.ToString().ToLowerInvariant() != "none")
                                    {
                                        // Monthly and yearly repeats, and weekly multi-day or
                                        // all-day repeats, count as duplicates only when both the
                                        // start and end match. Distinct occurrences with the same
                                        // Id are therefore kept. Any other repeat kind with a
                                        // matching Id is dropped.
                                        if (item.Repeat.ToString().ToLowerInvariant() == "monthly" || item.Repeat.ToString().ToLowerInvariant() == "yearly" || (item.Repeat.ToString().ToLowerInvariant() == "weekly" && (item.EventUIType.ToString() == "MUltiDayEvent" || item.EventUIType.ToString() == "AllDayEvent")))
                                        {
                                            if (objNewEvent.Date_From == item.Date_From && objNewEvent.Date_To == item.Date_To)
                                            {
                                                isSame = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            isSame = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        isSame = true;
                                        break;
                                    }
                                }
                            }
                            if (!isSame)
                            {
                                lstAllEvents.Add(item);
                            }
                        }
                        else
                        {
                            lstAllEvents.Add(item);
                        }

                    }
                }
                return lstAllEvents;
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the final return null.
                ExceptionLogger.AppendToLog(ex);
            }
            return null;
        }

        public List<EventObject> GetEventsForMonthView(DateTime DateFrom, DateTime DateTo)
        {
            try
            {
                // Flattens the per-day lists without any duplicate check, so an event listed under
                // three days appears three times.
                List<EventPerDates> lstEvents = GetEventsCurrentDayView(DateFrom, DateTo, BelreRio.CommonControl.EventsCache.CalendarView.MonthView);
                if (lstEvents == null)
                    return null;
                List<EventObject> lstAllEvents = new List<EventObject>();
                foreach (EventPerDates oEvent in lstEvents)
                {
                    foreach (EventObject item in oEvent.lstEvents)
                    {
                        lstAllEvents.Add(item);
                    }
                }
                return lstAllEvents;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
            return null;
        }

        public List<EventPerDates> GetEventsInteractiveMonthView(DateTime DateFrom, DateTime DateTo)
        {
            // Returns the cache's per-date grouping for the range directly, with no try/catch, so
            // exceptions reach the caller.
            return EventsCache.GetEventsBetweenSpecifiedRange(DateFrom, DateTo);
        }
    }
}
