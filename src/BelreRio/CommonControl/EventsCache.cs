/*
 * Keeps an in-memory list of each day's events around the current navigation date, so calendar
 * views can read events without querying every day. The list runs from the first day of the month
 * two months before Common.CurrentNavDate to the last day of the month two months after it, with
 * at most one EventPerDates per day, in ascending date order. InitializeEventsCache fills the list
 * on a new STA thread. UpdateEventCache shifts it to the current navigation date on a
 * BackgroundWorker. GetEventsForStartEndDateFromeventsForCurrPreNextMonth serves reads from the
 * list and fetches any missing days directly. The list is guarded by cacheLock, and IsCacheRunning
 * tells readers that the first fill is still adding days.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

using BelreRio.Classes;
using BelreRioCalendar.Objects;
using BelreRio.CommonControls;

using System.Xml;
using BelreRio.DAL.Calendar;
using LorvoVan.Common;
using System.ComponentModel;

namespace BelreRio.CommonControl
{
    /// <summary>
    /// This is only for Calendar Tabs
    /// </summary>
    public class EventsCache
    {
        /// <summary>
        /// Shared AppInteraction used by every fetch here: it queries a day's events as XML and
        /// turns the Event nodes into event objects.
        /// </summary>
        private static AppInteraction objAppinteraction = AppInteraction.Instance;
        /// <summary>
        /// The cached days, sorted by EventDate. The update and read paths take the first and last
        /// entries as the cached range, and the forward shift drops leading entries by count, so
        /// they depend on one entry per consecutive day. FillCacheInThread sets the field to null,
        /// and several paths replace it with a new list, so the code here re-reads the field under
        /// cacheLock.
        /// </summary>
        public static List<EventPerDates> eventsForCurrPreNextThreeMonths = new List<EventPerDates>();
        /// <summary>
        /// Singleton instance. Its constructor wires the update worker, so UpdateEventCache always
        /// runs this object's worker.
        /// </summary>
        private static EventsCache eventCache = new EventsCache();
        /// <summary>
        /// Lowest Date for which Events has been cached.
        /// </summary>
        public static DateTime prevLowerDate = DateTime.MinValue;
        /// <summary>
        /// Highest Date for which Events has been cached
        /// </summary>
        public static DateTime preUpperDate = DateTime.MinValue;
        public static DateTime PreviousCurrentDate = DateTime.MinValue;
        public static XmlDocument XMLWidthDoc = new XmlDocument();

        public static bool ISEventCacheInitialized = false;
        public static bool IsEventCacheNeedsToBeRefilled = false;

        /// <summary>
        /// True while StoreEventsDayByDayForThreeMonthsPreNext is filling the list. Readers poll it
        /// to wait until the days they asked for have been added.
        /// </summary>
        public static bool IsCacheRunning=false;
        /// <summary>
        /// Guards the list for the first fill's adds, the background shift and reads. The read path
        /// also waits on it with Monitor.Wait, which lets the fill add entries while a reader is
        /// waiting.
        /// </summary>
        private static readonly object cacheLock = new object();

        /// <summary>
        /// Runs the cache shift. While this worker is busy, UpdateEventCache ignores further
        /// requests.
        /// </summary>
        BackgroundWorker WorkerforUpdateEventCache = new BackgroundWorker();

        public enum CalendarView
        {
            DayView = 0,
            WeekView = 1,
            MonthView = 2,
            MediumView = 3,
            TodayTomorrowPanel =4
        }

        /// <summary>
        /// Private, so Instance is the only object. DoWork is subscribed here, so the worker is
        /// ready before the first UpdateEventCache call.
        /// </summary>
        private EventsCache()
        {
            WorkerforUpdateEventCache.DoWork += new DoWorkEventHandler(WorkerforUpdateEventCache_DoWork); 
        }

        public static EventsCache Instance
        {
            get { return EventsCache.eventCache; }
        }    

        /// <summary>
        /// This will initialize Event Cache Object
        /// </summary>
        public void InitializeEventsCache()
        {
            // The fill runs on its own STA thread and this call returns at once. Until
            // IsCacheRunning falls back to false, readers see a null, empty or partial cache.
            Thread myThread = new Thread(new ThreadStart(FillCacheInThread));
            myThread.SetApartmentState(ApartmentState.STA);
            myThread.Start();
        }

        /// <summary>
        /// This method will store events day by day for the months around the current navigation date
        /// </summary>
        public static void StoreEventsDayByDayForThreeMonthsPreNext()
        {
          
            try
            {
                IsCacheRunning = true;
                // A new list replaces the old one, so days are appended starting from empty. A
                // reader that finds zero entries fetches its days directly.
                eventsForCurrPreNextThreeMonths = new List<EventPerDates>();
                // The ar-SA culture's default calendar is not Gregorian. Switching this thread to
                // en-US makes CurrentCulture.Calendar Gregorian, so GetDaysInMonth agrees with the
                // Gregorian year and month used to build the DateTime values below.
                if (CultureInfo.CurrentCulture.TextInfo.CultureName == "ar-SA")
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                }
                if (CultureInfo.CurrentUICulture.TextInfo.CultureName == "ar-SA")
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                }

                // The window starts on day 1 of the month two months before the navigation date. A
                // navigation date in month 3 gives day 1 of month 1; one in month 1 wraps to day 1
                // of month 11 of the previous year.
                DateTime DateFrom = new DateTime(Common.CurrentNavDate.AddMonths(-2).Year, Common.CurrentNavDate.AddMonths(-2).Month, 1);
                // The window ends on the last day of the month two months after the navigation
                // date. For month 3 that is day 31 of month 5, so the window covers five whole
                // months.
                DateTime DateTo = new DateTime(Common.CurrentNavDate.AddMonths(2).Year, Common.CurrentNavDate.AddMonths(2).Month, CultureInfo.CurrentCulture.Calendar.GetDaysInMonth(Common.CurrentNavDate.AddMonths(2).Year, Common.CurrentNavDate.AddMonths(2).Month));
                DateTime dt = Common.CurrentNavDate;
                XmlDocument xmlDayDoc = new XmlDocument();
                dt = DateFrom;
                while (dt <= DateTo)  
                {
                    // Each day is a separate query. GetDayViewXmlDocument returns null when the
                    // query throws, and such days are skipped, which leaves a gap in the list.
                    xmlDayDoc = GetDayViewXmlDocument(dt.Date, -1);
                    if ( xmlDayDoc != null)
                    {
                        EventPerDates EventPerDt = new EventPerDates();
                        EventPerDt.EventDate =dt;
                        EventPerDt.lstEvents = objAppinteraction.ConvertXMLtoEventObject(xmlDayDoc.SelectNodes("/DataRoot/Event"));
                        // Each add takes cacheLock. A reader waiting in the read path gets the
                        // lock back between adds through Monitor.Wait and always sees a whole
                        // list.
                        lock (cacheLock)
                        {
                            eventsForCurrPreNextThreeMonths.Add(EventPerDt);
                        }
                    }
                    dt = dt.AddDays(1); 
                }
               
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
            finally
            {
                // Cleared in finally so that waiting readers stop polling even when the fill fails
                // partway. They then work with whatever days were added.
                IsCacheRunning = false;
            }
        }

        /// <summary>
        /// This method will give the event Xml document for specified date
        /// </summary>
        /// <param name="Date">Date for which Events are Required</param>
        /// <returns>returns an xml document</returns>
        public static XmlDocument GetDayViewXmlDocument(DateTime Date, int count)
        {
            try
            {
                // A single day is a range whose start and end are the same date. Any exception is
                // logged and becomes null: the first fill skips that day, while
                // GetEventsBetweenSpecifiedRange abandons its whole range.
                return GetRangeViewXmlDocument(Date, Date, count);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return null;
            }
        }
        public static XmlDocument GetRangeViewXmlDocument(DateTime DateFrom, DateTime DateTo, int count)
        {
            try
            {
                XmlDocument resultEntries;
                // When DateTo is the current calendar's minimum supported date, that minimum is
                // passed as the upper bound; otherwise DateTo is. Either way the query gets no
                // ordering and no repeat, status, recurring or all-day filter.
                if (DateTo !=  CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                    resultEntries = objAppinteraction.GetEventsXMLForEventCache(DateFrom, DateTo, EventClass.OrderBy.None, count, EventClass.RepeatFilter.None, EventClass.StatusFilter.None, EventClass.RecurringFilter.None, EventClass.AllDayFilter.None, string.Empty);
                else
                    resultEntries = objAppinteraction.GetEventsXMLForEventCache(DateFrom, CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime, EventClass.OrderBy.None, count, EventClass.RepeatFilter.None, EventClass.StatusFilter.None, EventClass.RecurringFilter.None, EventClass.AllDayFilter.None, string.Empty);
                return resultEntries;
            }
            catch (Exception e)
            {
                // Query failures are logged and returned as null instead of being thrown.
                ExceptionLogger.AppendToLog(e);
                return null;
            }
        }

        public static void UpdateEventCache()
        {
            // IsBusy stays true until DoWork returns, and DoWork waits for the update thread. A
            // request made during a running update is therefore dropped, not queued, and the cache
            // follows the navigation date read when that update started.
            if (!eventCache.WorkerforUpdateEventCache.IsBusy)
            {
                eventCache.WorkerforUpdateEventCache.RunWorkerAsync();
            }
        }

        void WorkerforUpdateEventCache_DoWork(object sender, DoWorkEventArgs e)
        {
            // The update runs on a dedicated STA thread. Join blocks the worker's pool thread
            // until the update ends, so the worker's busy state covers the whole update.
            Thread myThread = new Thread(new ThreadStart(UpdateEventCacheInBackground));
            myThread.SetApartmentState(ApartmentState.STA);
            myThread.Start();
            myThread.Join();
        }
        /// <summary>
        /// This method will be used to upate Event Cache if any change is made, to Occurences.
        /// </summary>
        public static void UpdateEventCacheInBackground()
        {
            try
            {
                // The same culture switch as in the first fill, so the window below is also
                // computed with the Gregorian calendar.
                if (CultureInfo.CurrentCulture.TextInfo.CultureName == "ar-SA")
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                }
                if (CultureInfo.CurrentUICulture.TextInfo.CultureName == "ar-SA")
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                }
                
                // The same five-month window as the first fill, recomputed from the current
                // navigation date.
                DateTime DateFrom = new DateTime(Common.CurrentNavDate.AddMonths(-2).Year, Common.CurrentNavDate.AddMonths(-2).Month, 1);
                DateTime DateTo = new DateTime(Common.CurrentNavDate.AddMonths(2).Year, Common.CurrentNavDate.AddMonths(2).Month, CultureInfo.CurrentCulture.Calendar.GetDaysInMonth(Common.CurrentNavDate.AddMonths(2).Year, Common.CurrentNavDate.AddMonths(2).Month));
                // The lock is held across every fetch below. Readers therefore wait until the
                // whole shift is done.
                lock (cacheLock)
                {
                    // A null or empty list has no range to shift from, so the whole window is
                    // fetched day by day.
                    if (eventsForCurrPreNextThreeMonths != null)
                    {
                        if (eventsForCurrPreNextThreeMonths.Count > 0)
                        {
                            // The first and last entries give the cached range; this relies on the
                            // list being in date order.
                            DateTime tmpPrevDate = eventsForCurrPreNextThreeMonths[0].EventDate;
                            DateTime tmpNextDate = eventsForCurrPreNextThreeMonths[eventsForCurrPreNextThreeMonths.Count - 1].EventDate;

                            // only next updated 
                            //  ---------------current------------updated--------
                            if (DateTo.Date >= tmpNextDate.Date && DateFrom.Date <= tmpNextDate.Date)
                            {
                                // This branch is taken when the new window reaches the cached end
                                // and runs to or past it, as when the navigation date moves
                                // forward. tdays counts the leading days that leave the window: a
                                // cache starting on day 1 of month 1 and a new window starting on
                                // day 1 of month 2 give 31.
                                int tdays = DateFrom.Date.Subtract(tmpPrevDate.Date).Days;
                                // An unchanged navigation date gives tdays 0. A new window that
                                // starts before the cached start gives a negative value. In both
                                // cases the cache is left as it is.
                                if (tdays > 0)
                                {
                                    // The days after the cached end, through the new end, are
                                    // appended, then tdays entries are removed from the front.
                                    // Removing by count equals removing by date only while there
                                    // is one entry per day. A null fetch result makes the foreach
                                    // throw before any change, and the outer catch logs it.
                                    List<EventPerDates> EventPreList = GetEventsBetweenSpecifiedRange(tmpNextDate.Date.AddDays(1), DateTo);
                                    foreach (EventPerDates eventprelist in EventPreList)
                                    {
                                        eventsForCurrPreNextThreeMonths.Add(eventprelist);
                                    }
                                    eventsForCurrPreNextThreeMonths.RemoveRange(0, tdays);
                                }
                            }
                            // only prev updated 
                            //  --------------updated------current-----------
                            else if (DateFrom.Date <= tmpPrevDate.Date && DateTo.Date >= tmpPrevDate.Date)
                            {
                                // This branch handles a new window that starts on or before the
                                // cached start and reaches it, as when the navigation date moves
                                // back. It builds a new list: the missing earlier days first, then
                                // cached days up to the new end, stopping at the first one past
                                // it. That list replaces the field. A null fetch makes the first
                                // Add throw and leaves the cache unchanged.
                                List<EventPerDates> EventPreList = GetEventsBetweenSpecifiedRange(DateFrom.Date, tmpPrevDate.Date.AddDays(-1));
                                foreach (EventPerDates eventCacheobj in eventsForCurrPreNextThreeMonths)
                                {
                                    if (eventCacheobj.EventDate.Date > DateTo.Date)
                                    {
                                        break;
                                    }
                                    EventPreList.Add(eventCacheobj);
                                }
                                eventsForCurrPreNextThreeMonths = EventPreList;
                            }
                            else
                            {
                                // The new window does not overlap the cached range, so it is
                                // fetched again in full. A failed fetch leaves the field null,
                                // which readers treat as no cache.
                                eventsForCurrPreNextThreeMonths.Clear();
                                eventsForCurrPreNextThreeMonths = GetEventsBetweenSpecifiedRange(DateFrom, DateTo);

                            }
                        }
                        else
                        {
                            eventsForCurrPreNextThreeMonths = GetEventsBetweenSpecifiedRange(DateFrom, DateTo);
                        }
                    }
                    else
                    {
                        eventsForCurrPreNextThreeMonths = GetEventsBetweenSpecifiedRange(DateFrom, DateTo);
                    }
                }

            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
        }

        /// <summary>
        /// This method will give events inbeween the spevified Date Range.
        /// If event cache has events in this range then fetch events from  cache otherwise
        /// fetches them directly.
        /// </summary>
        /// <param name="startDate"> between this startDate</param>
        /// <param name="endDate">to this endDate</param>
        /// <returns></returns>
        public static List<EventPerDates> GetEventsForStartEndDateFromeventsForCurrPreNextMonth(DateTime startDate, DateTime endDate, CalendarView view)
        {
            
            // The cache branches below fill this list with the same EventPerDates objects the
            // cache holds. The fetch branches replace it with a new list.
            List<EventPerDates> eventCollectionFromEventCache = new List<EventPerDates>();
            
            try
            {
                // All work happens under cacheLock, direct fetches included. A shift already in
                // progress finishes before this read starts, and a new shift waits until this read
                // returns.
                lock (cacheLock)
                {
                    if (eventsForCurrPreNextThreeMonths != null)
                    {
                        if (eventsForCurrPreNextThreeMonths.Count > 0)
                        {
                            DateTime cacheStartDate = eventsForCurrPreNextThreeMonths[0].EventDate;
                            DateTime cacheEndDate = eventsForCurrPreNextThreeMonths[eventsForCurrPreNextThreeMonths.Count - 1].EventDate;
                            // While the first fill runs, this loop waits until the cache reaches
                            // the requested days. Monitor.Wait releases cacheLock for up to 1 ms
                            // on each turn so the fill can add days, and the bounds are read again
                            // on the next turn. The loop ends once the range is covered or the
                            // fill finishes.
                            while (IsCacheRunning)
                            {
                                if (startDate.Date >= cacheStartDate.Date && endDate.Date <= cacheEndDate.Date)
                                        break;

                                if (eventsForCurrPreNextThreeMonths != null && eventsForCurrPreNextThreeMonths.Count > 0)
                                {
                                    cacheStartDate = eventsForCurrPreNextThreeMonths[0].EventDate;
                                    cacheEndDate = eventsForCurrPreNextThreeMonths[eventsForCurrPreNextThreeMonths.Count - 1].EventDate;
                                }
                                Monitor.Wait(cacheLock, 1);
                            }

                            // The request lies inside the cache, so the matching days are copied
                            // by scanning the whole list.
                            if (startDate.Date >= cacheStartDate.Date && endDate.Date <= cacheEndDate.Date)
                            {
                                for (int i = 0; i < eventsForCurrPreNextThreeMonths.Count; i++)
                                {
                                    if (eventsForCurrPreNextThreeMonths[i].EventDate.Date >= startDate.Date)
                                    {
                                        if (eventsForCurrPreNextThreeMonths[i].EventDate.Date <= endDate.Date)
                                        {
                                            eventCollectionFromEventCache.Add(eventsForCurrPreNextThreeMonths[i]);
                                        }
                                    }
                                }
                            }
                            else if (startDate.Date > cacheEndDate.Date || endDate.Date < cacheStartDate.Date || (startDate.Date < cacheStartDate.Date && endDate.Date > cacheEndDate.Date))
                            {
                                // The request lies wholly before or after the cache, or spans past
                                // both ends. Every requested day is fetched directly and nothing
                                // is merged.
                                eventCollectionFromEventCache = GetEventsBetweenSpecifiedRange(startDate, endDate);
                            }
                            else if (startDate.Date <= cacheStartDate.Date && endDate.Date <= cacheEndDate.Date)
                            {
                                // The request starts before the cache and ends inside it. The days
                                // before the cached start are fetched, then cached days are added
                                // until one passes endDate. Example: with a cache from day 1 of
                                // month 1, a request from day 25 of month 12 to day 10 of month 1
                                // fetches days 25 to 31 and takes 10 cached days.
                                eventCollectionFromEventCache = GetEventsBetweenSpecifiedRange(startDate.Date, cacheStartDate.Date.AddDays(-1));
                                for(int i=0;i<eventsForCurrPreNextThreeMonths.Count;i++)
                                {
                                    if (eventsForCurrPreNextThreeMonths[i].EventDate.Date > endDate.Date)
                                        break;
                                    eventCollectionFromEventCache.Add(eventsForCurrPreNextThreeMonths[i]);
                                }
                            }
                            else if (startDate.Date >= cacheStartDate.Date && endDate.Date >= cacheEndDate.Date)
                            {
                                // The request starts inside the cache and ends after it. The days
                                // after the cached end are fetched; then cached days from
                                // startDate onward and the fetched days are added, in date order.
                                DateTime dt = cacheEndDate.Date;
                                List<EventPerDates> lstEvents = GetEventsBetweenSpecifiedRange(dt.AddDays(1), endDate);
                                for (int i = 0; i < eventsForCurrPreNextThreeMonths.Count; i++)
                                {
                                    if (eventsForCurrPreNextThreeMonths[i].EventDate.Date >= startDate.Date)
                                    {
                                        eventCollectionFromEventCache.Add(eventsForCurrPreNextThreeMonths[i]);
                                    }
                                }

                                for (int i = 0; i < lstEvents.Count; i++)
                                {
                                    eventCollectionFromEventCache.Add(lstEvents[i]);
                                }
                            }
                        }
                        else
                        {
                            // An empty cache, as at the start of the first fill, has no range to
                            // use, so the days are fetched directly.
                            eventCollectionFromEventCache = GetEventsBetweenSpecifiedRange(startDate, endDate); 
                        }
                    }
                    else
                    {
                        // A null cache is handled the same way. This is the case between
                        // FillCacheInThread clearing the field and the fill installing its new
                        // list.
                        eventCollectionFromEventCache = GetEventsBetweenSpecifiedRange(startDate, endDate);
                    }
                }
                return eventCollectionFromEventCache;
            }
            catch (Exception)
            {
                // Any failure yields null without logging, including a null fetch in the merging
                // branches. Callers get null, not a partial list.
                return null;
            }
           
        }

        /// <summary>
        /// Fetches one entry per day from DateFrom through DateTo, with one query per day, and
        /// includes days that have no events. DateFrom after DateTo gives an empty list. Unlike the
        /// first fill, one failed day makes the whole range null.
        /// </summary>
        public static List<EventPerDates> GetEventsBetweenSpecifiedRange(DateTime DateFrom,DateTime DateTo)
        {
            try
            {
                
                List<EventPerDates> lstEvents = new List<EventPerDates>();
                DateTime dt = Common.CurrentNavDate;
                XmlDocument xmlDayDoc = new XmlDocument();

                XMLWidthDoc = new XmlDocument();
                dt = DateFrom;
                // dt keeps DateFrom's time of day, and EventDate carries that time too, which is
                // why callers compare .Date. A DateFrom later in the day than a DateTo on the same
                // date leaves that date out.
                while (dt <= DateTo)
                {
                    xmlDayDoc = GetDayViewXmlDocument(dt.Date, -1);
                    if (xmlDayDoc == null)
                        return null;
                    EventPerDates EventPerDt = new EventPerDates();
                    EventPerDt.EventDate = dt;
                    EventPerDt.lstEvents = objAppinteraction.ConvertXMLtoEventObject(xmlDayDoc.SelectNodes("/DataRoot/Event"));
                    lstEvents.Add(EventPerDt);
                    dt = dt.AddDays(1); 
                }
                return lstEvents;
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return null;
            }
        }       

        public static void FillCacheInThread()
        {
            // Setting the field to null first makes readers fetch directly until the fill installs
            // its new list.
            eventsForCurrPreNextThreeMonths = null;
            StoreEventsDayByDayForThreeMonthsPreNext();
           
        }      
        
    }
}
