/*
 * Reads, filters and rewrites a calendar kept as XML: events under DataRoot/Event in
 * CommonDataFunctions.EventsFile, plus deleted-event, event-email, calendar and event-type files.
 * Range queries strip '-', ' ' and ':' from the stored date text so it can be compared as a
 * number. They then clone repeating events by rewriting their date children and appending each
 * serialized copy to a fresh DataRoot. Writers insert or update elements, save with
 * sleep-and-retry on IOException, and publish the result through CommonControls.Common fields and
 * cache flags. One shared instance holds the queued deleted-id lists and the reminder document,
 * and the current thread's name selects sync behaviour.
 */
namespace BelreRio.DAL.Calendar
{
    #region Namespace(s)

    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using System.Globalization;
    using BelreRio.Classes;
    using System.Windows.Documents;
    using System.Threading;
    using System.Windows;
    using BelreRio.CommonControls;
    using BelreRio.DAL.Common;
    using BelreRio.Objects;
    
    #endregion

    /// <summary>
    /// Class handles all app-level internal interactions.
    /// (Class represents all internal interactions to Get/Save/update events in the application.
    /// It could be accessed by either the application or by the Reminder service and their dependent UI.)
    /// </summary>
    public class AppInteraction
    {
        /// <summary>
        /// Created once when the type initializes and handed out by Instance. The constructor is
        /// private, so every caller in the process works on this one object and shares
        /// lstXMLEventIds, lstICSEventIds and ReminderList. Their contents therefore persist from
        /// one call to the next and from one caller to another until a method below replaces or
        /// clears them.
        /// </summary>
        private static AppInteraction appInteraction = new AppInteraction();
        /// <summary>
        /// Instance of CommonDataFunctions class.
        /// </summary>
        private CommonDataFunctions common = CommonDataFunctions.Instance;

        /// <summary>
        /// Instance of format conversion class.
        /// </summary>
        private FormatConversion objFormatConversion = FormatConversion.Instance;

        /// <summary>
        /// List for storing deleted events Ids from google xml
        /// This is maintained globally because the other portion of the sysnchronization logic relies on this
        /// However this logic maintaines an independent list from ics and therefore there is a chance of duplication,
        /// hence appinteraction also maintains this list.
        /// </summary>
        public List<string> lstXMLEventIds = new List<string>();
       
        /// <summary>
        /// List for storing the deleted eevent ids from ICS
        /// </summary>
        public List<string> lstICSEventIds = new List<string>();
        
        /// <summary>
        /// Reminder list for storing events remider
        /// </summary>
        private XmlDocument ReminderList;

        /// <summary>
        /// Constructor
        /// </summary>
        private AppInteraction()
        {
        }

        /// <summary>
        /// Builds an XPath string literal for the given value.
        /// </summary>
        /// <param name="value">Value to be compared.</param>
        /// <returns>XPath literal expression.</returns>
        private static string XPathLiteral(string value)
        {
            // A null value becomes the empty literal, so a lookup such as [@Id=''] matches only
            // elements whose Id is empty. This also keeps null from reaching IndexOf below, which
            // would throw.
            if (value == null)
            {
                return "''";
            }

            // No apostrophe in the value: plain single quotes are enough, e.g. abc becomes 'abc'.
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }

            // The value holds an apostrophe but no double quote, so double quotes delimit it: it's
            // becomes "it's".
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }

            // Both quote kinds are present. XPath 1.0 literals have no escape syntax, so the value
            // is cut at each apostrophe and rebuilt with concat, with the apostrophe itself
            // supplied as a double-quoted piece. Traced: a'b"c becomes concat('a',"'",'b"c'),
            // which evaluates back to the original text.
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Escapes a text value for use as element content in markup.
        /// </summary>
        /// <param name="value">Text value.</param>
        /// <returns>Escaped text.</returns>
        private static string EscapeText(string value)
        {
            // Used wherever a value is concatenated into InnerXml. SecurityElement.Escape turns <,
            // >, &, ' and " into entity references, so a location such as a<b is stored as text
            // instead of being parsed as the start of a tag or breaking the fragment.
            return System.Security.SecurityElement.Escape(value);
        }

        /// <summary>
        /// Gives AppInteraction instance object
        /// </summary>
        public static AppInteraction Instance
        {
            get
            {
                return AppInteraction.appInteraction;
            }
        }
       /// <summary>
        /// Convert XML to Event Object.
        /// </summary>
        /// <param name="node">XmlNodeList of Event</param>
        /// <returns>Event Object</returns>
        public List<EventObject> ConvertXMLtoEventObject(XmlNodeList node)
        {
            try
            {
                List<EventObject> lstEvents = new List<EventObject>();
                // Converts the nodes in document order, one EventObject per node, so a list index
                // matches the node index it came from.
                for (int count = 0; count < node.Count; count++)
                {
                    lstEvents.Add(this.objFormatConversion.ConvertToEventObject(node.Item(count)));
                }

                return lstEvents;
            }
            catch (Exception exp)
            {
                // Any conversion failure discards the whole batch. The caller gets null rather
                // than the events converted so far, so callers that loop over the result must test
                // for null first.
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// This method is to get the event from the xml based on the event id.
        /// </summary>
        /// <param name="EventId">Event id.</param>
        /// <returns>Event object.</returns>
        public EventObject GetEventById(string EventId)
        {
            try
            {
                // Loads the events document through LoadXMLFile on each call; this class keeps no
                // copy of it between calls.
                XmlDocument xdocEvent = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                if (xdocEvent != null)
                {
                    XmlElement xRoot = xdocEvent.DocumentElement;

                    // Absolute path that matches the Id attribute through XPathLiteral, so ids
                    // containing quotes still form a valid expression. When no element matches,
                    // node is null and is handed to ConvertToEventObject as it is.
                    XmlNode node = xRoot.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(EventId) + "]");

                    return (this.objFormatConversion.ConvertToEventObject(node));
                }
                else
                {
                    // Null here means the events document could not be loaded; the catch below
                    // also returns null for any failure while reading.
                    return null;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// Get events from internal store.
        /// </summary>
        /// <param name="StartDate">Start date</param>
        /// <param name="EndDate">End date</param>
        /// <param name="OrderBy">OrderBy of Events</param>
        /// <param name="Count">Count of Events</param>
        /// <param name="RepeatFilter">RepeatFilter of Events</param>
        /// <param name="StatusFilter">StatusFilter of Events</param>
        /// <param name="RecurringFilter">RecurringFilter of Events</param>
        /// <param name="AllDayFilter">AllDayFilter of Events</param>
        /// <param name="Author">Author of Events</param>
        /// <returns>List of Events</returns>
        public List<EventObject> GetEvents(DateTime StartDate, DateTime EndDate, EventClass.OrderBy OrderBy, int Count, EventClass.RepeatFilter RepeatFilter, EventClass.StatusFilter StatusFilter, EventClass.RecurringFilter RecurringFilter, EventClass.AllDayFilter AllDayFilter, string Author)
        {
            List<EventObject> lstEvents = new List<EventObject>();

            try
            {
                // Filtering and repeat expansion happen in GetEventsXML; this method only turns
                // each returned DataRoot child into an EventObject. If GetEventsXML failed it
                // returns null, the DocumentElement access on the next line throws, and the catch
                // returns null.
                XmlDocument xdocEvents = GetEventsXML(StartDate, EndDate, OrderBy, Count, RepeatFilter, StatusFilter, RecurringFilter, AllDayFilter, Author);
                
                XmlNodeList xdocList = xdocEvents.DocumentElement.ChildNodes;

                for (int i = 0; i < xdocList.Count; i++)
                {
                    // Each child becomes one object, so a repeating event appears once per
                    // occurrence copied by GetEventsXML. Every such copy carries the same Id with
                    // different dates, so callers can't use Id alone to tell occurrences apart.
                    lstEvents.Add(objFormatConversion.FetchEventFromNode(xdocList[i]));
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                // Null signals failure, while an empty list means that nothing matched, so callers
                // must test for both.
                return null;
            }

            return lstEvents;
        }

        /// <summary>
        /// Fecthes the next set of events in order to show upcoming events and dashboard.
        /// </summary>
        /// <param name="StartDate">Current date</param>
        /// <param name="Count">Count of upcoming events needed</param>
        /// <returns>List of upcoming events.</returns>
        public List<EventObject> FetchEvents(DateTime StartDate, int Count)
        {
            List<EventObject> lstEvents = new List<EventObject>();
            try
            {
                int counter = 0;

                // GEtEventByCount uses DateTime.MaxValue as its end, so the candidates are
                // everything from StartDate on plus the next occurrence of each repeating event.
                // The Count limit is applied by the loop below.
                XmlDocument xdocEvents = GEtEventByCount(StartDate, EventClass.OrderBy.None, Count, EventClass.RepeatFilter.None, EventClass.StatusFilter.None, EventClass.RecurringFilter.None, EventClass.AllDayFilter.None, string.Empty);
                XmlNodeList xdocList = xdocEvents.DocumentElement.ChildNodes;

                for (int i = 0; i < xdocList.Count; i++)
                {
                    EventObject objEvent = objFormatConversion.FetchEventFromNode(xdocList[i]);

                    // Keeps an event when its start date is on or after StartDate's date and its
                    // start time, compared as "HH:mm" strings, is not earlier than StartDate's; or
                    // when it ends after StartDate. The zero-padded 24-hour text compares
                    // correctly as a string, e.g. "09:00" < "10:30". Traced with StartDate today
                    // at 10:30: an event today at 11:00 passes the first test; one today 09:00 to
                    // 12:00 passes through its end; one tomorrow at 09:00 fails the time test and
                    // is kept only because it ends after StartDate.
                    if ((objEvent.Date_From.Date.CompareTo(StartDate.Date) != -1
                        && (objEvent.Date_From.ToString("HH:mm").CompareTo(StartDate.ToString("HH:mm")) != -1))
                        || objEvent.Date_To.CompareTo(StartDate) == 1)
                    {
                        // counter counts kept events, so the list never exceeds Count. The list
                        // follows the order of the filtered XML rather than chronological order.
                        if (counter < Count)
                        {
                            lstEvents.Add(objEvent);
                            counter = counter + 1;
                        }
                    }
                    // Stops scanning once Count events are kept. With a Count of 0 or less, the
                    // check succeeds on the first pass, so the loop breaks at once and the list
                    // stays empty.
                    if (counter >= Count)
                    {
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }

            return lstEvents;
        }

        /// <summary>
        /// Generates required XML based on the current density provided.
        /// ******************************************************************************
        /// This method gets events filtered on the basis of the below mentioned filters.
        /// In some cases it covers the date alone.
        /// ******************************************************************************
        /// </summary>
        /// <param name="StartDate">Start date as filter</param>
        /// <param name="EndDate">End date as filter</param>
        /// <param name="OrderBy">Order by as filter</param>
        /// <param name="Count">Count as filter</param>
        /// <param name="RepeatFilter">Repeat Filter</param>
        /// <param name="StatusFilter">Status Filter</param>
        /// <param name="RecurringFilter">Recurring Filter</param>
        /// <param name="AllDayFilter">All Day Filter</param>
        /// <param name="Author">Author as filter</param>
        /// <returns>XML document.</returns>
        public XmlDocument GetEventsXML(DateTime StartDate, DateTime EndDate, EventClass.OrderBy OrderBy, int Count, EventClass.RepeatFilter RepeatFilter, EventClass.StatusFilter StatusFilter, EventClass.RecurringFilter RecurringFilter, EventClass.AllDayFilter AllDayFilter, string Author)
        {
            try
            {
                //// Load xml file
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                // Range test on text. translate strips '-', ' ' and ':' from a stored "yyyy-MM-dd
                // HH:mm" value, so 'yyyy-MM-dd 14:30' becomes the number yyyyMMdd1430. The bounds
                // are StartDate's day with 0000 and EndDate's day with 2400, which is above any
                // real clock value such as 2359, so the whole end day is included. XPath converts
                // each quoted bound to a number before comparing. This first clause keeps events
                // lying wholly inside the range.
                string strXPath = "DataRoot/Event[((number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                // Second clause: events that start by the range start and end at or after its end
                // bound, i.e. span the whole range.
                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  <='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                // Third clause: events starting at or before the range start and ending after it
                // but by the range end, i.e. overlapping the beginning of the range.
                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  <='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >'" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                // Fourth clause: events that start inside the range and end at or after its end
                // bound. The doubled closing parenthesis ends the group opened after Event[, so
                // the 'and' filters appended below apply to all four clauses together rather than
                // to this one alone.
                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "'))";


                // Only AllDayEvents narrows the selection; every other AllDayFilter value keeps
                // all-day and timed events alike. Stored values are bool.ToString() text, hence
                // the capitalised 'True'.
                if (AllDayFilter == EventClass.AllDayFilter.AllDayEvents)
                {
                    strXPath = strXPath + " and (IsAllDay = 'True')";
                }

                // RecurringEvents keeps IsRecurring 'True' and NonRecurringEvents keeps 'False';
                // any other value adds no condition.
                if (RecurringFilter == EventClass.RecurringFilter.RecurringEvents)
                {
                    strXPath = strXPath + " and (IsRecurring = 'True')";
                }
                else if (RecurringFilter == EventClass.RecurringFilter.NonRecurringEvents)
                {
                    strXPath = strXPath + " and (IsRecurring = 'False')";
                }

                // Closes the predicate. strXPath is now a complete relative path that is evaluated
                // from the document node.
                strXPath = strXPath + "]";

                //// xml document to store result
                XmlDocument result = new XmlDocument();
                // The result starts as an empty DataRoot written with an explicit end tag. The
                // repeat expansion below inserts copies by replacing the literal text </DataRoot>
                // in InnerXml, so the root must keep that name.
                result.InnerXml = "<DataRoot></DataRoot>";

                XmlNodeList xdocList = xdocEvents.SelectNodes(strXPath);
                XmlElement root = result.DocumentElement;

                if (xdocList != null)
                {
                    for (int intCtr = 0; intCtr < xdocList.Count; intCtr++)
                    {
                        // Copies each match as text. Assigning InnerXml reparses the root's
                        // content, so the copies belong to result, and later edits to xdocEvents
                        // nodes in the repeat pass don't alter them. A repeating event that also
                        // falls in the range is therefore present here at its stored dates as well
                        // as in any expanded copies.
                        root.InnerXml += xdocList[intCtr].OuterXml;
                    }
                }

                // Selects repeating events whose stored occurrence ends by the start of EndDate's
                // day: yyyyMMdd0001 is one minute past that midnight, so an end of exactly
                // yyyyMMdd0000 still qualifies. These nodes belong to xdocEvents and are edited in
                // place below. This method never saves xdocEvents; only copies of the edited nodes
                // reach result.
                XmlNodeList xdocRepeatList = xdocEvents.SelectNodes("/DataRoot/Event[((Repeat != 'NONE') and (number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')  <'" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "0001") + "')))]");
                for (int count = 0; count < xdocRepeatList.Count; count++)
                {
                    XmlElement xmlElement = (XmlElement)xdocRepeatList.Item(count);
                    // Wrapper used to reach the EventDateFrom and EventDateTo children by tag name
                    // so they can be rewritten for each occurrence.
                    XmlElementEx xmlElementEx = new XmlElementEx(xmlElement);

                    bool AddRepeatedEvent = false;

                    EventObject eventObj = this.objFormatConversion.FetchEventFromNode(xdocRepeatList.Item(count));

                    // The original start and end combine each stored date with its separate time
                    // text and are parsed by Convert.ToDateTime under the current culture. All
                    // offsets below are measured from these two values.
                    DateTime originalstartDate = System.Convert.ToDateTime(eventObj.Date_From.ToString("yyyy-MM-dd") + " " + eventObj.Time_From);
                    DateTime repeatEnd = System.Convert.ToDateTime(eventObj.Date_To.ToString("yyyy-MM-dd") + " " + eventObj.Time_To);

                    // intOffset counts whole periods (days, weeks, months or years, by Repeat)
                    // from the original start to the first occurrence written. repeatStart and
                    // repeatEnd hold that occurrence, and originalEndDate keeps the stored end for
                    // span calculations.
                    int intOffset = 0;
                    DateTime repeatStart = originalstartDate;
                    DateTime originalEndDate = repeatEnd;
                    switch (eventObj.Repeat)
                    {
                        case EventObject.Repetition.DAILY:
                            //// If the event start date is less than or equal to current date then advance day by 1.
                            if (originalstartDate <= StartDate)
                            {
                                AddRepeatedEvent = true;
                            }

                            // Whole days between the original start date and StartDate's date.
                            // When positive, the occurrence is placed on StartDate itself; for
                            // example, an original three days earlier gives intOffset 3. When zero
                            // or negative, the first copy is the day after the original, with
                            // intOffset 1.
                            intOffset = StartDate.Date.Subtract(originalstartDate.Date).Days;
                            if (intOffset > 0)
                            {
                                // repeatStart takes StartDate including its time part. Only its
                                // date is written to the XML, followed by the stored Time_From, so
                                // StartDate's clock time doesn't appear in the copy.
                                repeatStart = StartDate;
                            }
                            else
                            {
                                repeatStart = originalstartDate.AddDays(1);
                                intOffset = 1;
                            }

                            // The copy keeps the original span in whole calendar days. An event
                            // from day D 22:00 to day D+1 01:00 has a span of 1, so its copy ends
                            // the day after repeatStart.
                            repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                            // Rewrites the node's date children in place; each stored time stays
                            // as separate text after the date.
                            xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                            xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                            //// critical if
                            AddRepeatedEvent = true;
                            // For ranges wider than 8 days, a daily event whose original start
                            // lies inside the range gets no copies. A seven-day view, where
                            // EndDate minus StartDate is 6 days, never triggers this, so daily
                            // events always expand there.
                            if ((EndDate.Subtract(StartDate).Days) > 8 && (originalstartDate >= StartDate && originalstartDate <= EndDate))
                            {
                                AddRepeatedEvent = false;
                            }

                            break;
                        case EventObject.Repetition.WEEKLY:
                            // Weekly: if the stored occurrence itself starts on or before
                            // StartDate and lasts past EndDate, it already covers the range and no
                            // copy is made. AddMinutes(1) throws for DateTime.MaxValue, and the
                            // catch then turns the whole call into null, so a finite EndDate is
                            // needed here.
                            if (originalstartDate.Date <= StartDate && originalEndDate.Date >= EndDate.AddMinutes(1))
                            {
                                AddRepeatedEvent = false;
                            }
                            else
                            {
                                // Day distances: tsDifferenceOriginal runs from the original start
                                // date to StartDate, and tsDifferenceCurrentOriginal is the
                                // event's own length in days.
                                TimeSpan tsDifferenceOriginal = StartDate.Date.Subtract(originalstartDate.Date);
                                TimeSpan tsDifferenceCurrentOriginal = originalEndDate.Date.Subtract(originalstartDate.Date);

                                // Full weeks elapsed, plus one when the leftover days exceed the
                                // event's length, i.e. when the last whole-week occurrence ends
                                // before StartDate's weekday. Traced: 17 days elapsed with length
                                // 0 gives 2 weeks and a remainder of 3 > 0, so 3. With length 4
                                // the remainder of 3 isn't greater, so it stays 2; that occurrence
                                // starts 3 days before StartDate and still overlaps it by a day.
                                intOffset = StartDate.Date.Subtract(originalstartDate.Date).Days / 7;
                                if (tsDifferenceOriginal.Days % 7 > 0 && tsDifferenceOriginal.Days % 7 > tsDifferenceCurrentOriginal.Days)
                                {
                                    intOffset = intOffset + 1;
                                }

                                // At least one week, so the stored occurrence is never duplicated,
                                // even when the original starts after StartDate.
                                if (intOffset <= 0)
                                {
                                    intOffset = 1;
                                }

                                int weekDueOriginal = tsDifferenceCurrentOriginal.Days;

                                // First candidate occurrence: the original start plus intOffset
                                // weeks, ending the same number of days after its start as the
                                // original did.
                                repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);//for auotmatically calulating nearest week onfor an recurring event

                                // Re-attaches the original end time through short date and time
                                // strings parsed in the current culture, so repeatEnd carries the
                                // stored clock time instead of the start's.
                                repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());

                                // If the candidate both starts before StartDate's date and ends by
                                // StartDate's midnight, it lies wholly in the past, so the offset
                                // moves on one week. Zero-length events, whose start equals their
                                // end, are exempt.
                                if (DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset).Date < StartDate.Date && repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    intOffset++;
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                }

                                // A second check that ignores the start: an occurrence that still
                                // ends by StartDate's midnight moves another week. Together with
                                // the check above, at most two extra weeks are added.
                                if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    intOffset++;
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                                }
                                             
                                // The node now carries the chosen occurrence; the add decision
                                // below reads only the computed dates, not the node.
                                xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                // Added when the occurrence starts or ends inside the range by
                                // date.
                                if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                {
                                    AddRepeatedEvent = true;
                                }

                                if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                {
                                    AddRepeatedEvent = true;
                                }

                                // Overrides both tests above: an occurrence ending by StartDate's
                                // midnight is dropped unless it has zero length.
                                if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    AddRepeatedEvent = false;
                                }

                                //// critical
                                if (EndDate.Subtract(StartDate).Days > 8)
                                {
                                    // For ranges wider than 8 days, a weekly event whose stored
                                    // occurrence starts or ends inside the range gets no copy. The
                                    // exception is an all-day event whose original end date equals
                                    // StartDate. That equality compares against StartDate with its
                                    // time, so it holds only when StartDate is at midnight.
                                    if ((originalstartDate.Date >= StartDate && originalstartDate.Date <= EndDate) ||
                                        (originalEndDate > StartDate && originalEndDate < EndDate))
                                    {
                                        AddRepeatedEvent = false;
                                        if (eventObj.IsAllDay && originalEndDate.Date == StartDate && originalEndDate.Date <= EndDate)
                                        {
                                            AddRepeatedEvent = true;
                                        }
                                    }
                                }
                            }

                            break;
                        case EventObject.Repetition.MONTHLY:

                            // Monthly whole-range check; unlike the weekly branch it compares the
                            // full start date-time with StartDate. The same finite-EndDate need
                            // applies because of AddMinutes(1).
                            if (originalstartDate <= StartDate && originalEndDate >= EndDate.AddMinutes(1))
                            {
                                AddRepeatedEvent = false;
                            }
                            else
                            {
                                int intDays = -1;
                                // Steps back from StartDate by the event's length in days (intDays
                                // is -1), so a multi-day occurrence that began before StartDate
                                // and still overlaps it is counted. Traced: a 2-day length puts
                                // the reference two days before StartDate.
                                repeatStart = StartDate.AddDays(intDays * eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);
                                TimeSpan tsRange = StartDate.Subtract(originalstartDate);
                                TimeSpan tsDifference = originalEndDate.Date.Subtract(originalstartDate.Date);

                                // Months between that reference and the stored end month, as an
                                // absolute value that includes the year change. A reference in
                                // month M+3 of the same year against an end in M gives 3; a
                                // reference in January against an end in the previous November
                                // gives |1 - 11 + 12| = 2.
                                intOffset = Math.Abs(repeatStart.Month - eventObj.Date_To.Month + 12 * (repeatStart.Year - eventObj.Date_To.Year));

                                // All-day events that cross into the next month and last exactly
                                // one day are measured from the stored start month to StartDate's
                                // month instead. Traced: start on the last day of M, end on the
                                // first of M+1, StartDate in M+3; measuring from the end gives 2,
                                // from the start 3, and AddMonths(Date_From, 3) lands in M+3.
                                if ((eventObj.Date_To).Month > (eventObj.Date_From).Month && eventObj.IsAllDay)
                                {
                                    if ((eventObj.Date_To.Date).Subtract(eventObj.Date_From.Date).Days == 1)
                                    {
                                        intOffset = Math.Abs(eventObj.Date_From.Month - StartDate.Month + 12 * (eventObj.Date_From.Year - StartDate.Year));
                                    }
                                }

                                // Candidate start: the stored start plus intOffset months.
                                // AddMonths clamps the day, so a start on day 31 lands on day 30
                                // in a 30-day month.
                                repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);

                                // If the candidate starts before StartDate's date, its end (start
                                // plus length in days) is checked too. The offset moves a month on
                                // only when that end is also before StartDate's date, so an
                                // occurrence still running on StartDate is kept.
                                if (repeatStart.Date < StartDate.Date)
                                {
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                    repeatStart = repeatStart.AddDays(tsDifference.Days);

                                    if (repeatStart.Date < StartDate.Date)
                                    {
                                        intOffset++;
                                    }
                                }

                                // Events that cross into the next month, end exactly at midnight
                                // and start at another time are recomputed from the stored start
                                // month to StartDate's month, minus one. Traced: start in month M
                                // at 22:00, end in M+1 at 00:00, StartDate in M+4 gives 4 - 1 = 3.
                                if ((eventObj.Date_To).Month > (eventObj.Date_From).Month)
                                {
                                    if (eventObj.Date_To.ToString("HHmm") == "0000")
                                    {
                                        if (eventObj.Date_From.ToString("HHmm") != "0000")
                                        {
                                            intOffset = Math.Abs(eventObj.Date_From.Month - StartDate.Month + 12 * (eventObj.Date_From.Year - StartDate.Year)) - 1;
                                        }
                                    }
                                }

                                // At least one month, so the stored occurrence itself is never
                                // copied.
                                if (intOffset <= 0)
                                {
                                    intOffset = 1;
                                }

                                // Final candidate from the stored start and offset; the end adds
                                // the stored length in whole days.
                                repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);

                                // Timed events ending at midnight whose candidate no longer
                                // crosses a month boundary are rebased on the plain month distance
                                // from the stored start to StartDate, again with a minimum of 1.
                                if ((repeatStart.Month == repeatEnd.Month) && (eventObj.IsAllDay == false) && (eventObj.Date_To.ToString("HHmm") == "0000") && (originalstartDate != originalEndDate))
                                {
                                    intOffset = Math.Abs(StartDate.Month - eventObj.Date_From.Month + 12 * (StartDate.Year - eventObj.Date_From.Year));
                                    if (intOffset <= 0)
                                    {
                                        intOffset = 1;
                                    }
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);
                                }

                                // Timed events ending at 00:00 keep a midnight end; otherwise the
                                // stored end time is attached through short date and time strings
                                // parsed in the current culture.
                                if ((originalEndDate.ToString("HHmm") == "0000") && (eventObj.IsAllDay == false))
                                {
                                    repeatEnd = repeatEnd.Date;
                                }
                                else
                                {
                                    repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());
                                }

                                // The occurrence still ends by StartDate's midnight, so it moves
                                // one more month. Here the step is taken from originalstartDate,
                                // which carries Time_From, rather than from Date_From.
                                if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    intOffset++;
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                }

                                // Same inclusion tests as the weekly branch: the occurrence starts
                                // or ends inside the range by date, or spans the whole range.
                                if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                {
                                    AddRepeatedEvent = true;
                                }

                                if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                {
                                    AddRepeatedEvent = true;
                                }

                                // An occurrence ending by StartDate's midnight is dropped unless
                                // it is all-day and its end equals StartDate exactly, which needs
                                // a midnight StartDate.
                                if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    AddRepeatedEvent = false;
                                    if (eventObj.IsAllDay && repeatEnd.Date == StartDate)
                                    {
                                        AddRepeatedEvent = true;
                                    }
                                }

                                // Unlike the weekly branch, the node is rewritten after the add
                                // decision; the order makes no difference because the decision
                                // doesn't read the node.
                                xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;
                            }

                            break;
                        case EventObject.Repetition.YEARLY:
                            // Yearly whole-range check, made against the stored Date_From and
                            // Date_To directly.
                            if (eventObj.Date_From <= StartDate && eventObj.Date_To >= EndDate.AddMinutes(1))
                            {
                                AddRepeatedEvent = false;
                            }
                            else
                            {
                                int intDays = -1;
                                // Same step back from StartDate by the event's length as the
                                // monthly branch.
                                repeatStart = StartDate.AddDays(intDays * originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);

                                // Whole-year difference from the stored start: a reference in year
                                // Y+5 against a start in Y gives 5. Values of 0 or below are
                                // raised to 1 below.
                                intOffset = repeatStart.Year - eventObj.Date_From.Year;

                                TimeSpan tsDifference = originalEndDate.Date.Subtract(originalstartDate.Date);

                                if (intOffset <= 0)
                                {
                                    intOffset = 1;
                                }

                                repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(eventObj.Date_From, intOffset);
                                repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);

                                // If that year's occurrence starts before StartDate's date and
                                // ends by its midnight, the next year is used. AddYears turns a 29
                                // February start into 28 February in non-leap years.
                                if (DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(originalstartDate, intOffset).Date < StartDate.Date && repeatEnd <= StartDate.Date)
                                {
                                    intOffset++;

                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                }

                                // End time handling matches the monthly branch: a midnight end for
                                // timed events ending at 00:00, otherwise the stored end time.
                                if ((originalEndDate.ToString("HHmm") == "0000") && (eventObj.IsAllDay == false))
                                {
                                    repeatEnd = repeatEnd.Date;
                                }
                                else
                                {
                                    repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());
                                }

                                xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                {
                                    AddRepeatedEvent = true;
                                }

                                if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                {
                                    AddRepeatedEvent = true;
                                }

                                // This branch drops an occurrence only when its end equals
                                // StartDate's midnight exactly; an end earlier than that is not
                                // tested here.
                                if (repeatEnd == StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    AddRepeatedEvent = false;
                                }
                            }

                            break;
                    }

                    // Expansion loop. Each pass appends the node as currently rewritten, then
                    // computes the next occurrence from the original start plus tempOffset
                    // periods, and the loop stops once an occurrence starts after EndDate's date.
                    // The last occurrence computed is written to the node but never appended.
                    if (AddRepeatedEvent)
                    {
                        DateTime currentStartDate = StartDate;
                        int tempOffset = intOffset;
                        while (repeatStart.Date <= EndDate.Date)
                        {
                            string strDataRootEndTag = "</DataRoot>";
                            XmlElement objXMLElement = (XmlElement)xdocRepeatList.Item(count);
                            // Inserts the serialized copy just before the root's closing tag by
                            // string replacement. The whole result is reparsed each time, so every
                            // copy is an independent element.
                            result.InnerXml = result.InnerXml.Replace(strDataRootEndTag, objXMLElement.OuterXml + strDataRootEndTag);

                            // Re-reads the event from the node that was just appended; its Repeat
                            // value selects the step below.
                            eventObj = this.objFormatConversion.FetchEventFromNode(xdocRepeatList.Item(count));
                            // tempOffset continues from intOffset: the first pass computes
                            // occurrence intOffset+1, the second intOffset+2, and so on.
                            tempOffset = tempOffset + 1;
                            switch (eventObj.Repeat)
                            {
                                case EventObject.Repetition.DAILY:
                                    // Daily step: occurrence n is the original start plus n days,
                                    // keeping the original length in days.
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(originalstartDate, tempOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                                    xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                    xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                    //// For a range longer than a week, add only one copy: step past the end date.
                                    if ((EndDate.Subtract(StartDate).Days) > 8)
                                    {
                                        try
                                        {
                                            // DateTime.AddDays throws past DateTime.MaxValue,
                                            // hence the guard. Jumping past EndDate ends the loop
                                            // after this single copy for wide ranges.
                                            if (EndDate < DateTime.MaxValue)
                                            {
                                                repeatStart = EndDate.AddDays(1);
                                            }
                                            else
                                            {
                                                repeatStart = EndDate;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    break;
                                case EventObject.Repetition.WEEKLY:
                                    // Weekly step: the original start plus tempOffset weeks, with
                                    // the same length in days.
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, tempOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days); //for auotmatically calulating nearest week onfor an recurring event

                                    xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                    xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                    currentStartDate = currentStartDate.AddDays(7);

                                    // As in the daily case, ranges wider than 8 days keep only the
                                    // first weekly copy by moving repeatStart past EndDate.
                                    if ((EndDate.Subtract(StartDate).Days) > 8)
                                    {
                                        if (EndDate < DateTime.MaxValue)
                                        {
                                            repeatStart = EndDate.AddDays(1);
                                        }
                                        else
                                        {
                                            repeatStart = EndDate;
                                        }
                                    }

                                    break;
                                case EventObject.Repetition.MONTHLY:

                                    // Monthly and yearly steps have no such jump, so every month
                                    // or year up to EndDate's date gets its own copy.
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(originalstartDate, tempOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);

                                    xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                    xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                    currentStartDate = currentStartDate.AddMonths(1);

                                    break;
                                case EventObject.Repetition.YEARLY:
                                    // Yearly step from the original start; AddYears keeps the
                                    // month and day, clamping 29 February where needed.
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(originalstartDate, tempOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);

                                    xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                    xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                    currentStartDate = currentStartDate.AddYears(1);
                                    break;
                            }
                        }
                    }
                }

                return result;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                // Any exception, including the AddMinutes overflow described above, yields null,
                // and GetEvents passes that on as null.
                return null;
            }
        }

        /// <summary>
        /// Generates XML based on the required day count.
        /// ************************************************
        /// This method will get recurring events filtered by the day count based on the conditions mentioned.
        ///  Also it returns XML document.
        /// ************************************************
        /// </summary>
        /// <param name="StartDate">Start date as filter</param>
        /// <param name="OrderBy">Order by as filter</param>
        /// <param name="Count">Count as filter</param>
        /// <param name="RepeatFilter">Repeat Filter</param>
        /// <param name="StatusFilter">Status Filter</param>
        /// <param name="RecurringFilter">Recurring Filter</param>
        /// <param name="AllDayFilter">All Day Filter</param>
        /// <param name="Author">Author as filter</param>
        /// <returns>XML document.</returns>
        public XmlDocument GEtEventByCount(DateTime StartDate, EventClass.OrderBy OrderBy, int Count, EventClass.RepeatFilter RepeatFilter, EventClass.StatusFilter StatusFilter, EventClass.RecurringFilter RecurringFilter, EventClass.AllDayFilter AllDayFilter, string Author)
        {
            // The end is fixed at DateTime.MaxValue, so every upper bound below formats as
            // 99991231 followed by 2400 or 0001, and the query is effectively open-ended from
            // StartDate onward.
            DateTime EndDate = DateTime.MaxValue;

            try
            {
                //// xml document to store result
                XmlDocument result = new XmlDocument();

                //// Load xml file
                XPathDocument doc = new XPathDocument(CommonDataFunctions.EventsFile);
                // Reads the events file through a read-only XPathDocument for the range query. The
                // repeat pass below needs editable XmlElement nodes, so it loads the file again
                // through LoadXMLFile.
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expression = null;

                // Same four overlap clauses as GetEventsXML, built against the MaxValue end.
                string strXPath = "DataRoot/Event[(number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  <='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  <='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >'" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                if (AllDayFilter == EventClass.AllDayFilter.None)
                {
                    strXPath = strXPath + " and (IsAllDay = 'True')";
                }

                if (RecurringFilter == EventClass.RecurringFilter.None)
                {
                    strXPath = strXPath + " and (IsRecurring = 'True')";
                }
                else if (RecurringFilter == EventClass.RecurringFilter.NonRecurringEvents)
                {
                    strXPath = strXPath + " and (IsRecurring = 'False')";
                }

                strXPath = strXPath + "]";

                // Compiles the expression once and walks the matches with an iterator; each
                // match's OuterXml is appended to result, reparsing the root's content on each
                // append.
                expression = nav.Compile(strXPath);

                XPathNodeIterator itr = nav.Select(expression);
                result.InnerXml = "<DataRoot></DataRoot>";
                XmlElement root = result.DocumentElement;

                while (itr.MoveNext())
                {
                    if ((itr != null) && (itr.Current != null))
                    {
                        root.InnerXml += itr.Current.OuterXml;
                    }
                }

                // Second load of the same file, giving editable nodes for the date rewriting
                // below; edits stay in memory and are not saved.
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                // With EndDate at MaxValue this bound is 999912310001, so any repeating event
                // whose stored end is before it qualifies, whatever its dates.
                XmlNodeList xdocRepeatList = xdocEvents.SelectNodes("/DataRoot/Event[((Repeat != 'NONE') and (number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')  <'" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "0001") + "')))]");
                for (int count = 0; count < xdocRepeatList.Count; count++)
                {
                    XmlElement xmlElement = (XmlElement)xdocRepeatList.Item(count);
                    XmlElementEx xmlElementEx = new XmlElementEx(xmlElement);

                    bool AddRepeatedEvent = false;

                    EventObject eventObj = this.objFormatConversion.FetchEventFromNode(xdocRepeatList.Item(count));
                    DateTime originalstartDate = System.Convert.ToDateTime(eventObj.Date_From.ToString("yyyy-MM-dd") + " " + eventObj.Time_From);
                    DateTime repeatEnd = System.Convert.ToDateTime(eventObj.Date_To.ToString("yyyy-MM-dd") + " " + eventObj.Time_To);

                    int intOffset = 0;
                    DateTime repeatStart = originalstartDate;

                    DateTime originalEndDate = repeatEnd;

                    //// Switch case starts.
                    switch (eventObj.Repeat)
                    {
                        case EventObject.Repetition.DAILY:

                            //// If the event start date is less than or equal to current date then advance day by 1.
                            if (originalstartDate <= StartDate)
                            {
                                AddRepeatedEvent = true;
                            }

                            // Whole days from the original start date to StartDate's date.
                            intOffset = StartDate.Date.Subtract(originalstartDate.Date).Days;
                            if (intOffset > 0)
                            {
                                // Unlike GetEventsXML, the occurrence keeps the original time of
                                // day: it lands on StartDate's date at the stored start time.
                                repeatStart = originalstartDate.AddDays(intOffset);
                            }
                            else
                            {
                                repeatStart = originalstartDate.AddDays(1);
                                intOffset = 1;
                            }

                            repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                            // An occurrence already over before StartDate moves on to the next
                            // day. Traced: stored 09:00 to 10:00, StartDate today at 11:00;
                            // today's copy ends at 10:00, before 11:00, so tomorrow 09:00 to 10:00
                            // is used.
                            if (repeatEnd < StartDate)
                            {
                                repeatStart = repeatStart.AddDays(1);
                                intOffset++;
                                repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                            }

                            xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                            xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                            //// Daily events are always added, unless the range is longer than a week and the event starts inside it.
                            AddRepeatedEvent = true;
                            // With EndDate at MaxValue the day difference is always far above 8,
                            // so any daily event whose original start is at or after StartDate
                            // gets no copy here. It can still be returned by the date query above.
                            if ((EndDate.Subtract(StartDate).Days) > 8 && (originalstartDate >= StartDate && originalstartDate <= EndDate))
                            {
                                AddRepeatedEvent = false;
                            }

                            break;

                        case EventObject.Repetition.WEEKLY:

                            // Compares with EndDate itself, because EndDate is DateTime.MaxValue
                            // here and AddMinutes(1) on it would throw. Only a stored end falling
                            // on MaxValue's own date could satisfy this test.
                            if (originalstartDate.Date <= StartDate && originalEndDate.Date >= EndDate)
                            {
                                AddRepeatedEvent = false;
                            }
                            else
                            {

                                TimeSpan tsDifferenceOriginal = StartDate.Date.Subtract(originalstartDate.Date);
                                TimeSpan tsDifferenceCurrentOriginal = originalEndDate.Date.Subtract(originalstartDate.Date);

                                // Week count rounded up exactly as in GetEventsXML.
                                intOffset = StartDate.Date.Subtract(originalstartDate.Date).Days / 7;
                                if (tsDifferenceOriginal.Days % 7 > 0 && tsDifferenceOriginal.Days % 7 > tsDifferenceCurrentOriginal.Days)
                                {
                                    intOffset = intOffset + 1;
                                }

                                if (intOffset <= 0)
                                {
                                    intOffset = 1;
                                }

                                int weekDueOriginal = tsDifferenceCurrentOriginal.Days;

                                repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                                repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());

                                if (DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset).Date < StartDate.Date && repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    intOffset++;
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                }
                                // This second week check compares against StartDate including its
                                // time rather than its midnight, so an occurrence that ended
                                // earlier on StartDate's own day also moves on a week.
                                if (repeatEnd <= StartDate && originalstartDate != originalEndDate)
                                {
                                    intOffset++;
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                }

                                xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                {
                                    AddRepeatedEvent = true;
                                }

                                if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                {
                                    AddRepeatedEvent = true;
                                }

                                if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    AddRepeatedEvent = false;
                                }

                                // Always true with EndDate at MaxValue. A weekly event therefore
                                // gets no copy when its stored start date is at or after StartDate
                                // or its stored end is after StartDate, apart from the all-day
                                // case below.
                                if ((EndDate.Subtract(StartDate).Days) > 8)
                                {
                                    if ((originalstartDate.Date >= StartDate && originalstartDate.Date <= EndDate) ||
                                        (originalEndDate > StartDate && originalEndDate < EndDate))
                                    {
                                        AddRepeatedEvent = false;
                                        if (eventObj.IsAllDay && originalEndDate.Date == StartDate && originalEndDate.Date <= EndDate)
                                        {
                                            AddRepeatedEvent = true;
                                        }
                                    }
                                }
                            }

                            break;

                        case EventObject.Repetition.MONTHLY:

                            // Monthly whole-range check without AddMinutes(1), for the same
                            // MaxValue reason as the weekly branch.
                            if (originalstartDate <= StartDate && originalEndDate >= EndDate)
                            {
                                AddRepeatedEvent = false;
                            }
                            else
                            {
                                int intDays = -1;
                                // Steps back from StartDate by the length measured from Date_From
                                // to the parsed original end, which includes Time_To's day.
                                repeatStart = StartDate.AddDays(intDays * originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);
                                TimeSpan tsRange = StartDate.Subtract(originalstartDate);
                                TimeSpan tsDifference = originalEndDate.Date.Subtract(originalstartDate.Date);

                                // Month distance from that reference to the stored end month, as
                                // in GetEventsXML: a reference in M+2 against an end in M gives 2.
                                intOffset = Math.Abs(repeatStart.Month - eventObj.Date_To.Month + 12 * (repeatStart.Year - eventObj.Date_To.Year));

                                if ((eventObj.Date_To).Month > (eventObj.Date_From).Month && eventObj.IsAllDay)
                                {
                                    if ((eventObj.Date_To.Date).Subtract(eventObj.Date_From.Date).Days == 1)
                                    {
                                        intOffset = Math.Abs(eventObj.Date_From.Month - StartDate.Month + 12 * (eventObj.Date_From.Year - StartDate.Year));
                                    }
                                }

                                repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);

                                if (repeatStart.Date < StartDate.Date)
                                {
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                    repeatStart = repeatStart.AddDays(tsDifference.Days);

                                    if (repeatStart.Date < StartDate.Date)
                                    {
                                        intOffset++;
                                    }
                                }


                                // Same midnight-end adjustment as GetEventsXML for events crossing
                                // a month boundary.
                                if ((eventObj.Date_To).Month > (eventObj.Date_From).Month)
                                {
                                    if (eventObj.Date_To.ToString("HHmm") == "0000")
                                    {
                                        if (eventObj.Date_From.ToString("HHmm") != "0000")
                                        {
                                            intOffset = Math.Abs(eventObj.Date_From.Month - StartDate.Month + 12 * (eventObj.Date_From.Year - StartDate.Year)) - 1;
                                        }
                                    }
                                }

                                if (intOffset <= 0)
                                {
                                    intOffset = 1;
                                }

                                // Final monthly candidate, floored at one month so the stored
                                // occurrence is not repeated.
                                repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);

                                if ((repeatStart.Month == repeatEnd.Month) && (eventObj.IsAllDay == false) && (eventObj.Date_To.ToString("HHmm") == "0000") && (originalstartDate != originalEndDate))
                                {
                                    intOffset = Math.Abs(StartDate.Month - eventObj.Date_From.Month + 12 * (StartDate.Year - eventObj.Date_From.Year));
                                    if (intOffset <= 0)
                                    {
                                        intOffset = 1;
                                    }
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);
                                }

                                if ((originalEndDate.ToString("HHmm") == "0000") && (eventObj.IsAllDay == false))
                                {
                                    repeatEnd = repeatEnd.Date;
                                }
                                else
                                {
                                    repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());
                                }

                                // Compares with StartDate including its time, like the weekly
                                // check above.
                                if (repeatEnd <= StartDate && originalstartDate != originalEndDate)
                                {
                                    intOffset++;
                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                }

                                if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                {
                                    AddRepeatedEvent = true;
                                }

                                if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                {
                                    AddRepeatedEvent = true;
                                }

                                // The past-occurrence exception for all-day events needs
                                // repeatEnd's date to equal StartDate with its time, so it applies
                                // only to a midnight StartDate.
                                if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    AddRepeatedEvent = false;
                                    if (eventObj.IsAllDay && repeatEnd.Date == StartDate)
                                    {
                                        AddRepeatedEvent = true;
                                    }
                                }

                                xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;
                            }

                            break;

                        case EventObject.Repetition.YEARLY:

                            // Yearly whole-range check against EndDate directly; the rest of the
                            // branch follows GetEventsXML.
                            if (eventObj.Date_From <= StartDate && eventObj.Date_To >= EndDate)
                            {
                                AddRepeatedEvent = false;
                            }
                            else
                            {
                                int intDays = -1;
                                repeatStart = StartDate.AddDays(intDays * originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);

                                // Year difference from the stepped-back reference to the stored
                                // start, with a minimum of 1.
                                intOffset = repeatStart.Year - eventObj.Date_From.Year;

                                TimeSpan tsDifference = originalEndDate.Date.Subtract(originalstartDate.Date);

                                if (intOffset <= 0)
                                {
                                    intOffset = 1;
                                }

                                repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(eventObj.Date_From, intOffset);
                                repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);

                                // Moves to the next year when the candidate is wholly before
                                // StartDate's midnight.
                                if (DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(originalstartDate, intOffset).Date < StartDate.Date && repeatEnd <= StartDate.Date)
                                {
                                    intOffset++;

                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                }

                                if ((originalEndDate.ToString("HHmm") == "0000") && (eventObj.IsAllDay == false))
                                {
                                    repeatEnd = repeatEnd.Date;
                                }
                                else
                                {
                                    repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());
                                }

                                xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                {
                                    AddRepeatedEvent = true;
                                }

                                if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                {
                                    AddRepeatedEvent = true;
                                }

                                // Dropped only when the end equals StartDate's midnight exactly.
                                if (repeatEnd == StartDate.Date && originalstartDate != originalEndDate)
                                {
                                    AddRepeatedEvent = false;
                                }
                            }

                            break;
                    }

                    //// Switch case ends.
                    if (AddRepeatedEvent)
                    {
                        // There is no expansion loop here: a repeating event contributes at most
                        // its next occurrence, and only when result holds no Event with the same
                        // Id. An event already returned by the date query therefore keeps its
                        // stored dates and isn't duplicated.
                        bool addItem = true;
                        XmlNodeList xdocRepeatPortionList = result.SelectNodes("/DataRoot/Event");
                        for (int jcount = 0; jcount < xdocRepeatPortionList.Count; jcount++)
                        {
                            XmlElement eachRepeatEvent = xdocRepeatPortionList.Item(jcount) as XmlElement;
                            // Id attributes are compared as exact strings; GetAttribute yields an
                            // empty string when the attribute is missing.
                            string eventId = eachRepeatEvent.GetAttribute("Id").ToString();
                            string tmpEventId = xmlElement.GetAttribute("Id").ToString();
                            if (eventId == tmpEventId)
                            {
                                addItem = false;
                                break;
                            }
                        }
                        if (addItem)
                        {
                            // Appends the rewritten node text before the closing root tag, the
                            // same string insertion GetEventsXML uses.
                            result.InnerXml = result.InnerXml.Replace("</DataRoot>", xmlElement.OuterXml + "</DataRoot>");
                        }
                    }
                }

                return result;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                // Null on any failure; FetchEvents then fails on DocumentElement, logs, and also
                // returns null.
                return null;
            }
        }

        /// <summary>
        /// Gets Event Reminder XML
        /// </summary>
        /// <param name="StartDate">Start date as filter</param>
        /// <param name="EndDate">End date as filter</param>
        /// <returns>XML document.</returns>
        public XmlDocument GetEventReminderXML(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                // Range clauses as in GetEventsXML, but with StartDate's lower bound at 0001
                // instead of 0000. An event stored at exactly 00:00 on StartDate fails this first
                // clause and needs one of the others to match.
                string strXPath = "DataRoot/Event[((((number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0001") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  <='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0001") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                // This third clause uses >= on the end, so an event ending exactly at 00:01 on
                // StartDate also matches.
                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  <='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0001") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0001") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0001") + "' and number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                // Closes the group of four range clauses.
                strXPath += ")";

                // Final shape: (in range and Reminder != 'None') or (Reminder != 'None' and Repeat
                // != 'NONE'). Repeating events with a reminder are therefore selected whatever
                // their stored dates, and the switch below moves their reminder time into the
                // window.
                strXPath += " and (Reminder != 'None')) or (Reminder !='None' and Repeat != 'NONE'))";

                strXPath += "]";

                //// Load xml file
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                if (xdocEvents != null)
                {
                    XmlNodeList nodeList = xdocEvents.SelectNodes(strXPath);

                    bool AddToReminderlist = true;

                    // ReminderList is replaced on each call, so a document returned by an earlier
                    // call keeps its contents while the field now points at the new one.
                    // AddtoReminderlist and UpdateReminderTime act on the field, so this method
                    // must run first; otherwise they hit a null document and only log.
                    ReminderList = new XmlDocument();
                    ReminderList.InnerXml = "<DataRoot></DataRoot>";

                    // Upper limit for reminders of repeating events: a first reminder dated after
                    // EndDate's date isn't queued.
                    DateTime limitforEvenstoCheckBeforeLoadingCache = EndDate;
                    for (int intCount = 0; intCount < nodeList.Count; intCount++)
                    {
                        AddToReminderlist = true;
                        XmlElement eventElement = (XmlElement)nodeList.Item(intCount);
                        EventObject objEvent = this.objFormatConversion.FetchEventFromNode(nodeList.Item(intCount));

                        //// The default reminder time is 15 minutes before the event.
                        DateTime reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddMinutes(-15);

                        // Maps the stored reminder text to a ReminderBefore value. Each case
                        // subtracts its lead time from the event start; unlisted values fall back
                        // to 15 minutes, as does the default set just above. Traced: a 09:00 start
                        // with Hours_1 gives 08:00, and with Days_1 it gives 09:00 on the previous
                        // day.
                        switch (FormatConversion.GetEventsReminder(objEvent.Reminder))
                        {
                            case EventObject.ReminderBefore.Minutes_0:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From);
                                break;
                            case EventObject.ReminderBefore.Minutes_5:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddMinutes(-5);
                                break;
                            case EventObject.ReminderBefore.Minutes_10:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddMinutes(-10);
                                break;
                            case EventObject.ReminderBefore.Minutes_15:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddMinutes(-15);
                                break;
                            case EventObject.ReminderBefore.Minutes_20:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddMinutes(-20);
                                break;
                            case EventObject.ReminderBefore.Minutes_25:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddMinutes(-25);
                                break;
                            case EventObject.ReminderBefore.Minutes_30:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddMinutes(-30);
                                break;
                            case EventObject.ReminderBefore.Hours_1:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddHours(-1);
                                break;
                            case EventObject.ReminderBefore.Hours_2:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddHours(-2);
                                break;
                            case EventObject.ReminderBefore.Hours_3:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddHours(-3);
                                break;
                            case EventObject.ReminderBefore.Hours_4:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddHours(-4);
                                break;
                            case EventObject.ReminderBefore.Hours_12:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddHours(-12);
                                break;
                            case EventObject.ReminderBefore.Days_1:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddDays(-1);
                                break;
                            case EventObject.ReminderBefore.Days_2:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddDays(-2);
                                break;
                            case EventObject.ReminderBefore.Days_4:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddDays(-4);
                                break;
                            case EventObject.ReminderBefore.Weeks_1:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddDays(-7);
                                break;
                            case EventObject.ReminderBefore.Weeks_2:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddDays(-14);
                                break;
                            case EventObject.ReminderBefore.OnDate:
                                // OnDate fires at the moment the list is built, not at a time
                                // relative to the event start.
                                reminderTime = DateTime.Now;
                                break;
                            default:
                                reminderTime = System.Convert.ToDateTime(objEvent.Date_From.ToShortDateString() + " " + objEvent.Time_From).AddMinutes(-15);
                                break;
                        }

                        //// Here a variation exits since for repeter cases, the reminder time correlate with respective start date.
                        if (objEvent.Repeat == EventObject.Repetition.NONE)
                        {
                            // Non-repeating events are queued with their computed time even if it
                            // is already past; the XPath has already limited them to the window.
                            AddToReminderlist = true;
                        }
                        else
                        {
                            // Repeating events start unqueued, and each branch below decides.
                            AddToReminderlist = false;
                            int intDiff = 0;
                            switch (objEvent.Repeat)
                            {
                                case EventObject.Repetition.DAILY:
                                    // Daily: queued when the first reminder is on or before
                                    // EndDate's date. A reminder on an earlier day moves to today,
                                    // taken from DateTime.Now rather than StartDate, at the same
                                    // clock time; e.g. 08:45 three days ago becomes today 08:45,
                                    // even if that time has already passed today.
                                    if (reminderTime.Date <= limitforEvenstoCheckBeforeLoadingCache.Date)
                                    {
                                        AddToReminderlist = true;
                                        if (reminderTime.Date < System.DateTime.Now.Date)
                                        {
                                            reminderTime = System.Convert.ToDateTime(System.DateTime.Now.ToShortDateString() + " " + reminderTime.ToShortTimeString());
                                        }
                                    }

                                    break;
                                case EventObject.Repetition.WEEKLY:
                                    if (reminderTime.Date <= limitforEvenstoCheckBeforeLoadingCache.Date)
                                    {
                                        AddToReminderlist = true;
                                        // Weeks from the first reminder to StartDate, rounded up
                                        // so the reminder lands on or after StartDate. Traced: 10
                                        // days gives 10/7 = 1 with remainder 3, so 2 weeks,
                                        // landing 4 days after StartDate. A reminder after
                                        // StartDate gives a negative day count; integer division
                                        // truncates toward zero, so -3 days gives 0 weeks and -10
                                        // gives -1, reset to 0, leaving the time unmoved.
                                        intDiff = StartDate.Date.Subtract(reminderTime.Date).Days / 7;

                                        if (intDiff >= 0)
                                        {
                                            if (StartDate.Date.Subtract(reminderTime.Date).Days % 7 > 0)
                                                intDiff = intDiff + 1;
                                        }
                                        else if (intDiff < 0)
                                            intDiff = 0;

                                        reminderTime = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(reminderTime, intDiff);
                                    }

                                    break;
                                case EventObject.Repetition.MONTHLY:
                                    if (reminderTime.Date <= limitforEvenstoCheckBeforeLoadingCache.Date)
                                    {
                                        ////in case of december if the cache active till jan 3, the REvents should be added 
                                        int oldDate = StartDate.Day;
                                        int toIncreaseBy = EndDate.Subtract(StartDate).Days;
                                        toIncreaseBy = toIncreaseBy + oldDate;

                                        // Shifts the reminder into StartDate's month and year,
                                        // keeping its day and time; AddMonths clamps day 31 to the
                                        // month's last day. It is queued only if the shifted date
                                        // lies between StartDate and EndDate by date. A reminder
                                        // on day 20 with StartDate on day 25 is therefore skipped,
                                        // and the following month isn't tried.
                                        intDiff = StartDate.Month - reminderTime.Month + 12 * (StartDate.Year - reminderTime.Year);
                                        reminderTime = reminderTime.AddMonths(intDiff);

                                        if (StartDate.Date <= reminderTime.Date && EndDate.Date >= reminderTime.Date)
                                        {
                                            AddToReminderlist = true;
                                        }
                                    }

                                    break;
                                case EventObject.Repetition.YEARLY:
                                    if (reminderTime.Date <= limitforEvenstoCheckBeforeLoadingCache.Date)
                                    {
                                        // Same rule for years: the reminder moves into StartDate's
                                        // year and is queued only if that date falls inside the
                                        // window.
                                        intDiff = StartDate.Year - reminderTime.Year;
                                        reminderTime = reminderTime.AddYears(intDiff);

                                        if (StartDate.Date <= reminderTime.Date && EndDate.Date >= reminderTime.Date)
                                        {
                                            AddToReminderlist = true;
                                        }
                                    }

                                    break;
                            }
                        }

                        if (AddToReminderlist)
                        {
                            XmlElement xmlElement;
                            // One element per event Id: when a second node with the same Id is
                            // queued, only AlarmTime on the existing element changes, so the later
                            // computed time wins.
                            xmlElement = (XmlElement)ReminderList.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(objEvent.Id) + "]");
                            if (xmlElement == null)
                            {
                                AddtoReminderlist(eventElement, reminderTime, objEvent.Published, objEvent.Updated);
                            }
                            else
                            {
                                UpdateReminderTime(objEvent.Id, reminderTime);
                            }
                        }
                    }

                    // The returned document is the same object held in ReminderList, so later
                    // AddtoReminderlist or UpdateReminderTime calls change what the caller holds.
                    return ReminderList;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// Adds node to ReminderList.
        /// </summary>
        /// <param name="xmlElement">XmlElement of Event</param>
        /// <param name="ReminderTime">Time of Reminder</param>
        /// <param name="PublishDate">Date of Publish</param>
        /// <param name="UpdateDate">Date of Update</param>
        public void AddtoReminderlist(XmlElement xmlElement, DateTime ReminderTime, DateTime PublishDate, DateTime UpdateDate)
        {
            try
            {
                // Locks on this shared instance, so concurrent appends to ReminderList are
                // serialized. Replacing the field in GetEventReminderXML happens outside this
                // lock.
                lock (this)
                {
                    XmlElement eventElement = ReminderList.CreateElement("Event");
                    // Copies the child elements as markup. The source element's attributes are not
                    // carried over, so Id is set again and the alarm and date attributes are added
                    // explicitly.
                    eventElement.InnerXml = xmlElement.InnerXml;
                    // AlarmTime is MMddyyyyHHmm formatted with the en-US culture, which fixes the
                    // digits and calendar; an alarm at 09:05 ends in 0905. UpdateReminderTime
                    // writes the same format.
                    eventElement.SetAttribute("AlarmTime", ReminderTime.ToString("MMddyyyyHHmm", new CultureInfo("en-US")));
                    eventElement.SetAttribute("Id", xmlElement.GetAttribute("Id"));
                    // Publish and update dates use yyyyMMddHHmmss, the same text InsertEvent
                    // stores on events.
                    eventElement.SetAttribute("PublishDate", PublishDate.ToString("yyyyMMddHHmmss"));
                    eventElement.SetAttribute("UpdateDate", UpdateDate.ToString("yyyyMMddHHmmss"));

                    ReminderList.DocumentElement.AppendChild(eventElement);
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }
        }

        /// <summary>
        /// Used to update Event Time
        /// </summary>
        /// <param name="EventID">Event Id</param>
        /// <param name="NewReminderTime">New Reminder Time</param>
        public void UpdateReminderTime(string EventID, DateTime NewReminderTime)
        {
            try
            {
                XmlElement xmlElement;
                // Looks only in ReminderList. An Id that isn't present is silently ignored, and a
                // null ReminderList throws into the catch and is only logged.
                xmlElement = (XmlElement)ReminderList.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(EventID) + "]");

                if (xmlElement != null)
                {
                    xmlElement.SetAttribute("AlarmTime", NewReminderTime.ToString("MMddyyyyHHmm", new CultureInfo("en-US")));
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }
        }

        /// <summary>
        /// Gets Windows paltform calender deleted events.
        /// </summary>
        /// <returns>True if there are any deleted events. Else it returns false.</returns>
        public bool GetWindowsCalendarDeletedEvents()
        {
            try
            {
                List<EventObject> lstEvents = new List<EventObject>();

                string strXPath = "/DataRoot/Event";

                //// Load the xml file
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                if (xdocEvents == null)
                {
                    return false;
                }

                XmlElement xRoot = xdocEvents.DocumentElement;
                XmlNodeList xdocList = xRoot.SelectNodes(strXPath);
                if (xdocList != null)
                {
                    // If any conversion fails this list is null, the foreach throws, and the
                    // method returns false from the catch.
                    lstEvents = ConvertXMLtoEventObject(xdocList);
                    foreach (EventObject objTempEvent in lstEvents)
                    {
                        // Queues the Id of every event whose Windows calendar id isn't 'none' in
                        // any case and that isn't already in either list; the two Contains checks
                        // keep lstXMLEventIds free of duplicates. UpdateEventAppId later removes
                        // from the store whatever ids remain queued.
                        if (!this.lstICSEventIds.Contains(objTempEvent.Id) && !this.lstXMLEventIds.Contains(objTempEvent.Id) && objTempEvent.VistaCalendarId.ToLowerInvariant() != "none")
                        {
                            this.lstXMLEventIds.Add(objTempEvent.Id);
                            // Flags the service cache for refresh once for each newly queued id.
                            BelreRio.CommonControls.Common.IsCacheNeedsToBeUpdateByService = true;
                        }
                    }

                    // True once the events were scanned; it doesn't report whether any id was
                    // queued.
                    return true;
                }

                return false;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Gets Events which needed to be added or update in the list of given application.
        /// </summary>
        /// <param name="SynchCalendar">App Name</param>
        /// <returns>List of EventObject</returns>
        public List<EventObject> GetAppFilteredEventsOnRange(string SynchCalendar)
        {
            List<EventObject> lstEvents = new List<EventObject>();
            try
            {
                ////Get the app name and build XPath for performing the sync
                string strXPath = "/DataRoot/Event";
                // Provider names are compared case-insensitively; an unrecognised name adds no
                // filter, so every event is selected.
                switch (SynchCalendar.ToLowerInvariant())
                {
                    case "application":
                        // Sync flags are attributes holding bool.ToString() text, so only the
                        // exact value 'True' matches.
                        strXPath += "[@ACalSync='True']";
                        break;
                    case "windows":
                        strXPath += "[@WCalSync='True']";
                        break;
                    case "google":
                        strXPath += "[@GCalSync='True']";
                        break;
                }

                // On a first sync the per-provider filter is discarded and all events are
                // returned.
                if (BelreRio.CommonControls.Common.isFirstSync)
                {
                    strXPath = "/DataRoot/Event";
                }

                //// Load the xml file
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                if (xdocEvents == null)
                {
                    return null;
                }

                XmlElement xRoot = xdocEvents.DocumentElement;
                XmlNodeList xdocList = xRoot.SelectNodes(strXPath);
                if (xdocList != null)
                {
                    lstEvents = ConvertXMLtoEventObject(xdocList);
                    foreach (EventObject objTempEvent in lstEvents)
                    {
                        // Same queuing rule as GetWindowsCalendarDeletedEvents, but without
                        // raising the cache flag: each returned event with a Windows calendar id
                        // is queued in lstXMLEventIds unless it is already in a list.
                        if (!this.lstICSEventIds.Contains(objTempEvent.Id) && !this.lstXMLEventIds.Contains(objTempEvent.Id) && objTempEvent.VistaCalendarId.ToLowerInvariant() != "none")
                        {
                            this.lstXMLEventIds.Add(objTempEvent.Id);
                        }
                    }

                    // Returns every selected event, whether it was queued or not.
                    return lstEvents;
                }

                return null;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// Updates the AppEvent with the proper primary uri.
        /// This will copy the attribute that marks the event as synched from the internal representation of the events to the xml version of them.
        /// The internal store is synched to the publically accessable locations (here).
        /// </summary>
        /// <param name="Events">List of events.</param>
        /// <param name="intRecordsNotUpdated">Records Not Updated</param>
        /// <returns>True - If success. False - If fails.</returns>
        public bool UpdateEventAppId(List<EventObject> Events, out int intRecordsNotUpdated)
        {
            // flag records whether the document changed; only then is it saved and published.
            bool flag = false;
            intRecordsNotUpdated = 0;
            try
            {
                XmlDocument xdocEvents;
                try
                {
                    xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                }
                catch (Exception exp)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                    // A load failure is rethrown as FileNotFoundException; the outer catch logs it
                    // and the method returns false.
                    throw new System.IO.FileNotFoundException("File Not Found - Events.xml");
                }


                if (xdocEvents != null)
                {
                    XmlElement xRootXML = xdocEvents.DocumentElement;

                    if (Events != null && Events.Count > 0)
                    {
                        // Events are matched by their Id attribute only; objects with no stored
                        // counterpart are skipped without error.
                        foreach (EventObject objTempEvent in Events)
                        {
                            //// Get the corresponding Event from xml
                            XmlElement xmlEvent = (XmlElement)xRootXML.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(objTempEvent.Id) + "]");

                            //// Check if null
                            if (xmlEvent != null)
                            {
                                // Any matched event counts as a change, so the document is saved
                                // even if its flags were already equal.
                                flag = true;
                                //// Update the sync flags in xml
                                xmlEvent.SetAttribute("ACalSync", objTempEvent.SyncToAppCalNeeded.ToString());
                                // The three sync flags are copied from the object as bool text.
                                xmlEvent.SetAttribute("WCalSync", objTempEvent.SyncToWinCalNeeded.ToString());
                                xmlEvent.SetAttribute("GCalSync", objTempEvent.SyncToGCalNeeded.ToString());
                                //// Fill in the windows calendar id if it is not set yet
                                XmlElementEx xmlEventEx = new XmlElementEx(xmlEvent);
                                // The Windows calendar id is filled only when the element holds
                                // exactly 'None', a case-sensitive test, so an existing id is
                                // never overwritten here.
                                if (xmlEventEx.GetFirstElementByTagName("VistaCalendarId") != null && xmlEventEx.GetFirstElementByTagName("VistaCalendarId").InnerText == "None")
                                {
                                    xmlEventEx.GetFirstElementByTagName("VistaCalendarId").InnerText = objTempEvent.VistaCalendarId;
                                }                                                            
                            }
                        }
                    }

                    // On a first sync no deletion happens and lstXMLEventIds is left as it is;
                    // otherwise every queued id is processed and the list is reset afterwards.
                    if (!CommonControls.Common.isFirstSync)
                    {

                        //// Remove the deleted events
                        if (this.lstXMLEventIds.Count > 0)
                        {
                            // Iterates the queued ids; the list isn't modified inside this loop,
                            // so the foreach stays valid.
                            foreach (string eventID in this.lstXMLEventIds)
                            {
                                XmlNode xmlEvent;
                                try
                                {
                                    // A failing lookup for one id is logged and skipped, so the
                                    // remaining ids are still processed.
                                    xmlEvent = xRootXML.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(eventID) + "]");
                                }
                                catch (Exception exp)
                                {
                                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                    continue;
                                }

                                if (xmlEvent != null)
                                {
                                    flag = true;
                                    //// Remove from xml
                                    xRootXML.RemoveChild(xmlEvent);
                                    // The element is removed first and converted afterwards; the
                                    // detached element still has its children, so
                                    // ConvertToEventObject can read the Google id from it.
                                    EventObject objEvent = this.objFormatConversion.ConvertToEventObject(xmlEvent);
                                    // Only events linked to Google, with an id present and not
                                    // 'none', are recorded in the deleted-events file.
                                    if (objEvent.GoogleId != null)
                                    {
                                        if (objEvent.GoogleId.ToLowerInvariant() != "none")
                                        {
                                            InsertDeletedEvent(objEvent);
                                        }
                                    }
                                }
                            }
                        }

                        //// Remove the email entries                                
                        DeleteEventFromEventEmailXml(this.lstXMLEventIds);
                        // Email entries were removed for all queued ids just above, including ones
                        // not found in the store. A new list now replaces the old one, so code
                        // holding a reference to the previous list keeps its contents.
                        this.lstXMLEventIds = new List<string>();
                    }

                    //// Save event to file - Events.xml
                    if (flag)
                    {
                        // The save, publish and email reload steps run in order; if the first save
                        // throws, the publish steps are skipped.
                        try
                        {
                            // On success the saved document becomes the shared copy, emails are
                            // reloaded from disk, and the service cache is flagged.
                            xdocEvents.Save(CommonDataFunctions.EventsFile);
                            //// Set the common variable for cache manager.
                            CommonControls.Common.xmlDocEvents = xdocEvents;

                            //// Load the emails
                            CommonControls.Common.xmlDocEventsEmail = CommonDataFunctions.Instance.LoadXMLFile(CommonDataFunctions.EventsEmailFile);

                            //// Set update cache flag.
                            BelreRio.CommonControls.Common.IsCacheNeedsToBeUpdateByService = true;
                        }
                        catch (Exception exp)
                        {
                            // IOException retry: before each attempt it sleeps 75 ms times a
                            // counter, giving 75, 150 … 3675 ms across up to 49 further saves,
                            // then one last 3750 ms wait and a log entry. In total that is 75 ×
                            // (1+…+50) = 95,625 ms, about 96 seconds of waiting at worst.
                            if (exp is System.IO.IOException)
                            {
                                bool flagTemp = true;
                                int counter = 1;
                                while (flagTemp)
                                {
                                    Thread.Sleep(counter * 75);
                                    counter = counter + 1;
                                    if (counter > 50)
                                    {
                                        LorvoVan.Common.ExceptionLogger.AppendToLog(exp);                                        
                                        break;
                                    }

                                    try
                                    {
                                        xdocEvents.Save(CommonDataFunctions.EventsFile);
                                        flagTemp = false;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // Other exceptions get one immediate second save; if that also
                                // throws, the outer catch handles it.
                                xdocEvents.Save(CommonDataFunctions.EventsFile);
                                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            }

                            // Whatever happened in the retry, control reaches this throw, which
                            // the outer catch logs before the method returns false. The shared
                            // document and cache flag set above are not updated on this path.
                            throw new System.IO.FileNotFoundException("File Not Found - Events.xml");

                        }
                    }
                }

                // Also true when nothing changed and no save was needed.
                return true;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }


        /// <summary>
        /// This method will delete all email id associated with any deleted event.
        /// </summary>
        /// <param name="lstStrEventId">This it the list of event id, of the deleted events.</param>
        /// <returns>Returns true if all the email id's associated with deleted events are deleted successfully else false.</returns>
        public bool DeleteEventFromEventEmailXml(List<string> lstStrEventId)
        {
            try
            {
                XmlDocument xdocEventMail = common.LoadXMLFile(CommonDataFunctions.EventsEmailFile);
                // False when the email file couldn't be loaded or no list was given; an empty list
                // returns true without saving.
                if (xdocEventMail != null && lstStrEventId != null)
                {
                    XmlElement xEmailRoot;
                    bool flagXmlContentModified = false;
                    foreach (string eventID in lstStrEventId)
                    {
                        // Removes the first entry for each id; ids without an entry are skipped.
                        xEmailRoot = (XmlElement)xdocEventMail.DocumentElement.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(eventID) + "]");

                        if (xEmailRoot != null)
                        {
                            flagXmlContentModified = true;
                            xdocEventMail.DocumentElement.RemoveChild(xEmailRoot);
                        }                        
                    }

                    if (flagXmlContentModified)
                    {
                        //// Save the email store file                        
                        try
                        {
                            // Saved once after all removals. An IOException gets one retry after
                            // 100 ms, and a second failure lands in the outer catch, which returns
                            // false.
                            xdocEventMail.Save(CommonDataFunctions.EventsEmailFile);
                        }
                        catch (System.IO.IOException exp)
                        {
                            LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            System.Threading.Thread.Sleep(100);
                            xdocEventMail.Save(CommonDataFunctions.EventsEmailFile);
                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Write to XML (List)
        /// </summary>
        /// <param name="Events">List of EventObject.</param>
        public void WriteToXML(List<EventObject> Events)
        {
            try
            {
                XmlDocument xdocEvents;

                CommonDataFunctions BindEngine = CommonDataFunctions.Instance;

                // One load for the whole batch. InsertEvent and UpdateGoogleEvent receive this
                // document, so neither saves, and the single save below writes every change at
                // once.
                xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                if (xdocEvents != null && Events != null)
                {
                    XmlElement xRoot = xdocEvents.DocumentElement;
                    XmlElement xEvent;

                    int intEventCount = Events.Count;

                    bool AddToForUpdate = false;
                    if (intEventCount > 0)
                    {
                        foreach (EventObject objEvent in Events)
                        {
                            AddToForUpdate = false;

                            //// If element is null insert event
                            string strID = string.Empty;
                            string strGID = string.Empty;
                            //// Getting xml event element
                            xEvent = (XmlElement)xRoot.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(objEvent.Id) + "]");

                            // Not found by Id: for Google-linked events, try to match the GoogleId
                            // child instead, so an incoming event can be paired with a stored one
                            // that has a different Id.
                            if (xEvent == null)
                            {
                                if (objEvent.GoogleId.ToLowerInvariant() != "none")
                                {
                                    XmlNode xNode = xRoot.SelectSingleNode("/DataRoot/Event[GoogleId =" + XPathLiteral(objEvent.GoogleId) + "]");

                                    if (xNode != null)
                                    {
                                        xEvent = (XmlElement)xNode;

                                        // The stored UpdateDate is the yyyyMMddHHmmss text written
                                        // by InsertEvent and UpdateGoogleEvent. Each stored Event
                                        // must carry UpdateDate and GCalSync attributes; otherwise
                                        // the attribute access throws and the whole batch is
                                        // abandoned unsaved.
                                        DateTime Updateddate = BindEngine.ConvertStringToDate(xNode.Attributes["UpdateDate"].Value);
                                        // The stored copy is as new as the incoming one or newer,
                                        // so normally the incoming event is skipped.
                                        if (Updateddate >= objEvent.Updated)
                                        {
                                            bool allowToUpdateEvent = true;
                                            bool ContinueFlag = true;
                                            // An empty GCalSync leaves ContinueFlag true; any
                                            // other text is parsed as a bool.
                                            if (xNode.Attributes["GCalSync"].Value.Length > 0)
                                            {
                                                ContinueFlag = Convert.ToBoolean(xNode.Attributes["GCalSync"].Value);
                                            }

                                            // When the stored event has GCalSync False and its
                                            // Reminder text differs from the incoming one,
                                            // compared case-insensitively, the incoming event
                                            // still updates the stored one under the stored Id.
                                            if (!ContinueFlag)
                                            {
                                                XmlElement xRem = (XmlElement)xNode;
                                                xRem = (XmlElement)xRem.GetElementsByTagName("Reminder").Item(0);
                                                if (xRem != null)
                                                {
                                                    if (xRem.InnerText.ToString().ToLowerInvariant().CompareTo(objEvent.Reminder.ToLowerInvariant()) != 0)
                                                    {
                                                        allowToUpdateEvent = false;
                                                        objEvent.Id = xNode.Attributes["Id"].Value;
                                                        AddToForUpdate = true;
                                                    }
                                                }
                                            }

                                            if (allowToUpdateEvent)
                                            {
                                                // Skips to the next event, so nothing is inserted or
                                                // updated for this one.
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // The incoming event is newer, so it takes the stored
                                            // Id and UpdateGoogleEvent below finds and overwrites
                                            // the stored element.
                                            objEvent.Id = xNode.Attributes["Id"].Value;
                                            AddToForUpdate = true;
                                        }
                                    }
                                }
                            }

                            // Inserts only when no stored element was found by either key.
                            // AddToForUpdate is set only after xEvent has been assigned, so the
                            // else branch always has an element to update.
                            if ((xEvent == null) && (!AddToForUpdate))
                            {
                                InsertEvent(objEvent, xdocEvents);
                            }
                            else
                            {
                                if (xEvent != null)
                                {
                                    UpdateGoogleEvent(objEvent, ref xdocEvents);
                                }
                            }
                        }

                        try
                        {
                            // One save for the whole batch, after which the saved document is
                            // published as the shared copy. The retry below uses the same 75
                            // ms-step scheme as UpdateEventAppId but doesn't throw afterwards.
                            xdocEvents.Save(CommonDataFunctions.EventsFile);
                            //// Set the common variable for cache manager.
                            CommonControls.Common.xmlDocEvents = xdocEvents;
                        }
                        catch (Exception exp)
                        {
                            if (exp is System.IO.IOException)
                            {
                                bool flagTemp = true;
                                int counter = 1;
                                while (flagTemp)
                                {
                                    Thread.Sleep(counter * 75);
                                    counter = counter + 1;
                                    if (counter > 50)
                                    {
                                        LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                        break;
                                    }

                                    try
                                    {
                                        xdocEvents.Save(CommonDataFunctions.EventsFile);
                                        flagTemp = false;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // Non-IO failure: one more save. If that throws, the outer catch
                                // logs it and the cache flag below is skipped.
                                xdocEvents.Save(CommonDataFunctions.EventsFile);
                                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            }
                        }
                    }
                }

                // Flags the service cache whenever a list was given, even if the file couldn't be
                // loaded and nothing was written.
                if (Events != null)
                {
                    BelreRio.CommonControls.Common.IsCacheNeedsToBeUpdateByService = true;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }
        }

        /// <summary>
        /// Write to XML (Object)
        /// </summary>
        /// <param name="objEvent">EventObject.</param>
        public void WriteToXML(EventObject objEvent)
        {
            try
            {
                XmlDocument xdocEvents;

                CommonDataFunctions BindEngine = CommonDataFunctions.Instance;
                xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                if (xdocEvents != null && objEvent != null)
                {
                    XmlElement RootElement = xdocEvents.DocumentElement;
                    XmlElement XmlEvent;

                    bool AddToForUpdate = false;

                    //// Getting xml event element
                    string strID = string.Empty;
                    string strGID = string.Empty;
                    // Same Id-then-GoogleId lookup as the list overload, without its GCalSync and
                    // Reminder exception.
                    XmlEvent = (XmlElement)RootElement.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(objEvent.Id) + "]");

                    if (XmlEvent == null)
                    {
                        if (objEvent.GoogleId.ToLowerInvariant() != "none")
                        {
                            XmlNode xNode = RootElement.SelectSingleNode("/DataRoot/Event[GoogleId =" + XPathLiteral(objEvent.GoogleId) + "]");

                            if (xNode != null)
                            {
                                XmlEvent = (XmlElement)xNode;

                                DateTime Updateddate = BindEngine.ConvertStringToDate(xNode.Attributes["UpdateDate"].Value);
                                // When the incoming event is newer it adopts the stored Id.
                                // Otherwise XmlEvent is still set, so the update branch runs with
                                // the incoming Id, finds no element under it, and leaves the store
                                // unchanged before the save.
                                if (Updateddate < objEvent.Updated)
                                {
                                    objEvent.Id = xNode.Attributes["Id"].Value;
                                    AddToForUpdate = true;
                                }
                            }
                        }
                    }
                    if ((XmlEvent == null) && (!AddToForUpdate))
                    {
                        InsertEvent(objEvent, xdocEvents);
                    }
                    else
                    {
                        if (XmlEvent != null)
                        {
                            UpdateGoogleEvent(objEvent, ref xdocEvents);
                        }
                    }

                    try
                    {
                        // Saves, publishes the saved document and reloads the email document for
                        // the cache; the retry follows the same 75 ms-step scheme used elsewhere.
                        xdocEvents.Save(CommonDataFunctions.EventsFile);
                        //// Set the common variable for cache manager.
                        CommonControls.Common.xmlDocEvents = xdocEvents;

                        //// Load the email string again from xml file.
                        CommonControls.Common.xmlDocEventsEmail = CommonDataFunctions.Instance.LoadXMLFile(CommonDataFunctions.EventsEmailFile);
                    }
                    catch (Exception exp)
                    {
                        if (exp is System.IO.IOException)
                        {
                            bool flagTemp = true;
                            int counter = 1;
                            while (flagTemp)
                            {
                                Thread.Sleep(counter * 75);
                                counter = counter + 1;
                                if (counter > 50)
                                {
                                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                    break;
                                }

                                try
                                {
                                    xdocEvents.Save(CommonDataFunctions.EventsFile);
                                    flagTemp = false;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            xdocEvents.Save(CommonDataFunctions.EventsFile);
                            LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            
                        }
                    }
                }

                if (objEvent != null)
                {
                    // Sets the refill flag of the in-process EventsCache rather than the
                    // service-side flag the list overload sets.
                    BelreRio.CommonControl.EventsCache.IsEventCacheNeedsToBeRefilled = true;
                }

                // The service is notified on every call, even when nothing could be loaded or
                // saved.
                this.CallNotifyServiceInThread();
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }
        }

        /// <summary>
        /// Calling service notifier in a seperate thread.
        /// </summary>
        public void CallNotifyServiceInThread()
        {
            try
            {
                // Each call starts its own thread. It isn't marked as background, so the process
                // keeps running until the notification returns.
                Thread NotifyServiceForForceRefresh = new Thread(new ThreadStart(this.NotifyService));
                NotifyServiceForForceRefresh.Priority = ThreadPriority.Normal;
                NotifyServiceForForceRefresh.Start();                
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }
        }

        /// <summary>
        /// Service notifier.
        /// </summary>
        public void NotifyService()
        {
            try
            {
                // Exceptions are swallowed because an exception escaping a thread started this way
                // would terminate the process.
                ServiceCaller.CallServiceForForceRefresh();                
            }
            catch
            {
            } 
        }

        /// <summary>
        /// This method inserts the event in the events.xml
        /// </summary>
        /// <param name="objEvent">Event needs to be inserted into events.xml.</param>
        /// <param name="xmlEvents">Xml document name.</param>
        /// <returns>True - If insertion is successfull. False - If it fails.</returns>
        public bool InsertEvent(EventObject objEvent, XmlDocument xmlEvents)
        {
            List<EmailObject> objEmails = new List<EmailObject>();
            try
            {
                //// Flag = true will indicate that the events.xml wasn't loaded and needs to saved as well.
                bool xmlEventsToBeLoadedFlag = false;
                // A null document means this call owns loading and saving. With a caller's
                // document the element is only added in memory, and the caller must save.
                if (xmlEvents == null)
                {
                    xmlEventsToBeLoadedFlag = true;
                    xmlEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                }

                if (xmlEvents != null && objEvent != null)
                {
                    ////Fetch event node.
                    XmlElement xEvent = xmlEvents.DocumentElement;

                    // Event elements are built here with their attributes first and their children
                    // assigned as one markup string below.
                    XmlElement xNewEvent = xmlEvents.CreateElement("Event");

                    ////New event element
                    XmlAttribute xAttribute = xmlEvents.CreateAttribute("Id");
                    ////Setting id - assuming that the GetNewEventId gurantees uniqueness.

                    if (common.ValidateEventObjectProperty(objEvent.Id))
                    {
                        // Keeps the caller's Id when ValidateEventObjectProperty accepts it;
                        // otherwise GetNewEventId supplies one. The chosen value is also the key
                        // for the email entry saved at the end.
                        xAttribute.Value = objEvent.Id;
                    }
                    else
                    {
                        xAttribute.Value = common.GetNewEventId();

                    }

                    ////Setting attribute
                    xNewEvent.SetAttributeNode(xAttribute);
                    // New events start with the repeat-changed-to-none marker set to False;
                    // UpdateGoogleEvent is what sets it to True.
                    xNewEvent.SetAttribute("IsRecurecneChangedtoNone", "False");
                    XmlAttribute xAppSync = xmlEvents.CreateAttribute("ACalSync");
                    // Sync flags and dates are attributes, which queries such as
                    // [@GCalSync='True'] and the UpdateDate comparison in WriteToXML rely on.
                    xAppSync.Value = objEvent.SyncToAppCalNeeded.ToString();
                    xNewEvent.SetAttributeNode(xAppSync);
                    XmlAttribute xGoogleSync = xmlEvents.CreateAttribute("GCalSync");
                    xGoogleSync.Value = objEvent.SyncToGCalNeeded.ToString();
                    xNewEvent.SetAttributeNode(xGoogleSync);
                    XmlAttribute xWinSync = xmlEvents.CreateAttribute("WCalSync");
                    xWinSync.Value = objEvent.SyncToWinCalNeeded.ToString();
                    xNewEvent.SetAttributeNode(xWinSync);
                    XmlAttribute xPublished = xmlEvents.CreateAttribute("PublishDate");
                    xPublished.Value = objEvent.Published.ToString("yyyyMMddHHmmss");
                    xNewEvent.SetAttributeNode(xPublished);
                    XmlAttribute xUpdated = xmlEvents.CreateAttribute("UpdateDate");
                    xUpdated.Value = objEvent.Updated.ToString("yyyyMMddHHmmss");
                    xNewEvent.SetAttributeNode(xUpdated);

                    // A description of 'none' in any case is stored as empty; this also writes
                    // back into the caller's object.
                    if (objEvent.Description.ToLowerInvariant() == "none")
                    {
                        objEvent.Description = "";
                    }

                    // Title and description are prepared by ModifyString before insertion, while
                    // the other text fields below are escaped with EscapeText.
                    string Title = CommonDataFunctions.ModifyString(objEvent.Title);
                    string Description = CommonDataFunctions.ModifyString(objEvent.Description);

                    // In a custom format, ':' emits the current culture's time separator, so it is
                    // replaced back with ':'. The range queries strip only '-', ' ' and ':', and
                    // any other separator would leave a non-digit, making number() NaN and
                    // dropping the event from every range. This element order is what a newly
                    // inserted Event looks like; UpdateGoogleEvent appends missing elements at the
                    // end instead.
                    xNewEvent.InnerXml = "<GoogleId>" + EscapeText(objEvent.GoogleId) + "</GoogleId><VistaCalendarId>" + EscapeText(objEvent.VistaCalendarId) + "</VistaCalendarId><EventDescription>" + Description + "</EventDescription><EventTitle>" + Title + "</EventTitle><EventDateTo>" + objEvent.Date_To.ToString("yyyy-MM-dd HH:mm").Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, ":") + "</EventDateTo><EventTimeTo>" + EscapeText(objEvent.Time_To.Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator.ToString(), ":")) + "</EventTimeTo><EventDateFrom>" + objEvent.Date_From.ToString("yyyy-MM-dd HH:mm").Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, ":") + "</EventDateFrom><EventTimeFrom>" + EscapeText(objEvent.Time_From.Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator.ToString(), ":")) + "</EventTimeFrom><EventUITypes>" + objEvent.EventUIType.ToString() + "</EventUITypes><Location>" + EscapeText(objEvent.Where) + "</Location><IsRecurring>" + objEvent.IsRecurring.ToString() + "</IsRecurring><Reminder>" + EscapeText(objEvent.Reminder.ToString()) + "</Reminder><IsAllDay>" + objEvent.IsAllDay.ToString() + "</IsAllDay><URI>" + EscapeText(objEvent.Uri) + "</URI><TimeZone>" + EscapeText(objEvent.TimeZone) + "</TimeZone><TimeZoneOffset>" + EscapeText(objEvent.ZoneOffset) + "</TimeZoneOffset><TimeZoneName>" + EscapeText(objEvent.TimeZoneName) + "</TimeZoneName><Repeat>" + objEvent.Repeat.ToString() + "</Repeat><AlarmId>" + EscapeText(objEvent.AlarmId.ToString()) + "</AlarmId>";

                    XmlElement XmleventTypeId = xmlEvents.CreateElement("EventTypeId");
                    // EventTypeId falls back to "7" when the object's value fails validation.
                    if (common.ValidateEventObjectProperty(objEvent.EventTypeId.ToString()))
                    {
                        XmleventTypeId.InnerXml = objEvent.EventTypeId.ToString();
                    }
                    else
                    {
                        XmleventTypeId.InnerXml = "7";
                    }

                    xNewEvent.AppendChild(XmleventTypeId);

                    // Appended after the root's existing children, so document order, which query
                    // results follow, is insertion order.
                    xEvent.AppendChild(xNewEvent);

                    //// Save event to file - Events.xml
                    try
                    {
                        // Saves only when this call loaded the document itself.
                        if (xmlEventsToBeLoadedFlag)
                        {
                            xmlEvents.Save(CommonDataFunctions.EventsFile);
                        }
                    }
                    catch (Exception exp)
                    {
                        if (exp is System.IO.IOException)
                        {
                            bool flagTemp = true;
                            int counter = 1;
                            while (flagTemp)
                            {
                                // Same increasing-sleep retry: up to 49 further saves and about 96
                                // seconds of waiting at worst.
                                Thread.Sleep(counter * 75);
                                counter = counter + 1;
                                if (counter > 50)
                                {
                                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                    break;
                                }

                                try
                                {
                                    xmlEvents.Save(CommonDataFunctions.EventsFile);
                                    flagTemp = false;
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            // Non-IO failure: log, wait 100 ms and save once more; a second
                            // failure reaches the outer catch, which returns false.
                            LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            System.Threading.Thread.Sleep(100);
                            xmlEvents.Save(CommonDataFunctions.EventsFile);
                        }
                    }

                    //// Save email string to file - EventsEmail.xml
                    if (!string.IsNullOrEmpty(objEvent.UserEmailList) && objEvent.UserEmailList != "None")
                    {
                        // Email addresses are stored in their own file under the final Id,
                        // including a generated one. They are written immediately, even when the
                        // events document itself is saved later by the caller.
                        objEmails = this.GetEmailAddressList(objEvent, null);
                        this.SaveEmailaddress(objEmails, xAttribute.Value);
                    }

                    // True once the element is added; with a caller-supplied document nothing has
                    // been saved yet.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Check if event exists in the cached events document
        /// </summary>
        /// <param name="EventID">Event id.</param>
        /// <returns>True if the event exists.</returns>
        public bool CheckIFEventExistsinIXDAVIA(string EventID)
        {
            try
            {
                // Checks the shared document published by the save paths, not the file, so the
                // answer is false until something has been published.
                if (CommonControls.Common.xmlDocEvents != null)
                {
                    XmlNode xNode = CommonControls.Common.xmlDocEvents.SelectSingleNode("DataRoot/Event[@Id =" + XPathLiteral(EventID) + "]");
                    if (xNode == null)
                        return false;
                    else
                        return true;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }
            return false;
        }

        /// <summary>
        /// This methods gets all the deleted event ids from the deletedEvent.xml that is supplied.
        /// It extracts all the events which do not have an Id value as 'None', and loads them to a list of strings and returns the same.
        /// Looks for tags with value that is not None and is not empty and that are in visible in XML
        /// </summary>
        /// <param name="strSearchFor">String that specifies which source google or windows platform.</param>
        /// <returns>List of strings of the deleted event ids.</returns> 
        public List<string> GetDeletedEventIDs(string strSearchFor)
        {
            try
            {
                List<string> lstEventIDs = new List<string>();
                XmlDocument doc = new XmlDocument();

                // Reads the deleted-events file read-only. Its entries carry Id, GoogleUri and
                // VistaCalendarId child elements, as written by InsertDeletedEvent.
                XPathDocument xpdoc = new XPathDocument(CommonDataFunctions.DeletedEventsFile);
                XPathNavigator navTempXml = xpdoc.CreateNavigator();
                XPathExpression xpExpression = null;
                string strCompile = string.Empty;

                // Source names compare case-insensitively. google selects entries still pending on
                // the Google side, windows those pending on the Windows side, and anything else
                // every entry with an Id.
                if (strSearchFor.ToLowerInvariant() == "google")
                {
                    strCompile = "DataRoot/Event [(GoogleUri != '') and (GoogleUri != 'None') and (GoogleUri != 'none')]";
                }
                else if (strSearchFor.ToLowerInvariant() == "windows")
                {
                    strCompile = "DataRoot/Event [(VistaCalendarId != '') and (VistaCalendarId != 'None') and (VistaCalendarId != 'none')]";
                }
                else
                {
                    strCompile = "DataRoot/Event [(Id != '') and (Id != 'None') and (Id != 'none')]";
                }

                //// Now compile
                xpExpression = navTempXml.Compile(strCompile);

                //// Use navTempXml object to pick the data matching the compile.
                XPathNodeIterator xpIter = navTempXml.Select(xpExpression);
                //// Use result.InnerXml to append all the data to result each time you get a match
                doc.InnerXml = "<DataRoot></DataRoot>";
                // The matches are copied into a separate document so they can be walked as
                // XmlElements.
                XmlElement resultRoot = doc.DocumentElement;

                //// Add the matched nodes using xpResult.MoveNext() and xpResult.Current functions.
                while (xpIter.MoveNext())
                {
                    if ((xpIter != null) && (xpIter.Current != null))
                    {
                        // Each match is appended as text, reparsing the root's content each time.
                        resultRoot.InnerXml += xpIter.Current.OuterXml;
                    }
                }

                // Walks the copied entries in file order.
                foreach (XmlElement xntemp in resultRoot)
                {
                    StringBuilder strTemp = new StringBuilder();

                    if (strSearchFor.ToLowerInvariant() == "google")
                    {
                        // For google the returned value is the GoogleUri text. For windows and the
                        // default it is the Id child, even though the windows selection tested
                        // VistaCalendarId.
                        strTemp.Append(xntemp.GetElementsByTagName("GoogleUri").Item(0).InnerText);
                    }
                    else if (strSearchFor.ToLowerInvariant() == "windows")
                    {
                        strTemp.Append(xntemp.GetElementsByTagName("Id").Item(0).InnerText);
                    }
                    else
                    {
                        strTemp.Append(xntemp.GetElementsByTagName("Id").Item(0).InnerText);
                    }

                    // Empty values and repeats are dropped, keeping the order of first appearance.
                    if (!string.IsNullOrEmpty(strTemp.ToString()) && (!lstEventIDs.Contains(strTemp.ToString())))
                    {
                        lstEventIDs.Add(strTemp.ToString());
                    }
                }

                return lstEventIDs;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                // Null on failure, such as a missing file or an entry lacking the child element
                // being read.
                return null;
            }
        }

        /// <summary>
        /// Gets the list of google id from the events xml.
        /// </summary>
        /// <returns>List of string.</returns>
        public List<string> GetGoogleIdsFromEventsXml()
        {
            try
            {
                XmlDocument xdocEvent = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                if (xdocEvent != null)
                {
                    XmlElement root = xdocEvent.DocumentElement;
                    XmlElement xmlEvent = null;

                    List<string> lstGoogleIDs = new List<string>();
                    string strGoogleId = string.Empty;

                    // Returns every GoogleId child in document order, including duplicates and
                    // 'None' placeholders; events without a GoogleId child contribute nothing.
                    XmlNodeList xmlElementNodeList = root.SelectNodes("/DataRoot/Event/GoogleId");

                    foreach (XmlNode xml in xmlElementNodeList)
                    {
                        xmlEvent = (XmlElement)xml;
                        strGoogleId = xmlEvent.InnerText;
                        lstGoogleIDs.Add(strGoogleId);
                    }

                    return lstGoogleIDs;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }


        /// <summary>
        /// Gets the list of event ids from the events xml.
        /// </summary>
        /// <returns>List of string.</returns>
        public List<string> GetEventIdsFromEventsXml()
        {
            try
            {
                XmlDocument xdocEvent = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                if (xdocEvent != null)
                {
                    XmlElement root = xdocEvent.DocumentElement;
                    XmlElement xmlEvent = null;

                    List<string> eventIds = new List<string>();
                    string eventId = string.Empty;

                    XmlNodeList xmlElementNodeList = root.SelectNodes("/DataRoot/Event");

                    foreach (XmlNode xml in xmlElementNodeList)
                    {
                        xmlEvent = (XmlElement)xml;
                        // GetAttribute returns an empty string for an Event without an Id, so such
                        // events appear as empty entries.
                        eventId = xmlEvent.GetAttribute("Id");
                        eventIds.Add(eventId);
                    }

                    return eventIds;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }


        /// <summary>
        /// Inserts the deleted events to xml file.
        /// </summary>
        /// <param name="objEvent">Event object.</param>
        /// <returns>True - If successfull. False - If it fails.</returns>
        public bool InsertDeletedEvent(EventObject objEvent)
        {
            try
            {
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.DeletedEventsFile);

                if (xdocEvents != null && objEvent != null)
                {
                    ////Fetch event node.
                    XmlElement xRoot = xdocEvents.DocumentElement;
                    // Deleted-event entries are keyed by an Id child element, not by an attribute
                    // as in the events store.
                    XmlNode xEventNode = xRoot.SelectSingleNode("/DataRoot/Event[Id=" + XPathLiteral(objEvent.Id) + "]");

                    if (xEventNode == null)
                    {
                        XmlElement xNewEvent = xdocEvents.CreateElement("Event");

                        // On a new entry, the side performing the sync is marked as done: a thread
                        // named gcalsync blanks the Google uri and one named wcalsync blanks the
                        // Windows id, leaving the other side pending. These assignments also
                        // change the caller's object.
                        if (Thread.CurrentThread.Name != null && Thread.CurrentThread.Name.ToLowerInvariant() == "gcalsync")
                        {
                            objEvent.Uri = "None";
                        }
                        else if (Thread.CurrentThread.Name != null && Thread.CurrentThread.Name.ToLowerInvariant() == "wcalsync")
                        {
                            objEvent.VistaCalendarId = "None";
                        }

                        // The values are escaped because they are concatenated into markup.
                        xNewEvent.InnerXml = "<Id>" + EscapeText(objEvent.Id) + "</Id><GoogleUri>" + EscapeText(objEvent.Uri) + "</GoogleUri><VistaCalendarId>" + EscapeText(objEvent.VistaCalendarId) + "</VistaCalendarId>";
                        xRoot.AppendChild(xNewEvent);
                    }
                    else
                    {
                        XmlElement xEvent = (XmlElement)xEventNode;
                        // Existing entry: the calling side clears its own field. When the other
                        // side is already 'none' the whole entry is removed, so an entry lasts
                        // until both sides have handled the deletion.
                        if (Thread.CurrentThread.Name != null && Thread.CurrentThread.Name.ToLowerInvariant() == "gcalsync")
                        {
                            if (xEvent.GetElementsByTagName("VistaCalendarId").Item(0) != null && xEvent.GetElementsByTagName("VistaCalendarId").Item(0).InnerText.ToLowerInvariant() == "none")
                            {
                                xRoot.RemoveChild(xEventNode);
                            }
                            else
                            {
                                xEvent.GetElementsByTagName("GoogleUri").Item(0).InnerText = "None";
                            }
                        }
                        else if (Thread.CurrentThread.Name != null && Thread.CurrentThread.Name.ToLowerInvariant() == "wcalsync")
                        {
                            if (xEvent.GetElementsByTagName("GoogleUri").Item(0) != null && xEvent.GetElementsByTagName("GoogleUri").Item(0).InnerText.ToLowerInvariant() == "none")
                            {
                                xRoot.RemoveChild(xEventNode);
                            }
                            else
                            {
                                xEvent.GetElementsByTagName("VistaCalendarId").Item(0).InnerText = "None";
                            }
                        }
                        else
                        {
                            // Any other thread name leaves an existing entry untouched and only
                            // logs, yet the file is still saved and true returned.
                            LorvoVan.Common.ExceptionLogger.AppendToLog("Error in InsertDeleteEvent() Invalid option.");
                        }
                    }

                    //// Save event to file - DeletedEvents.xml                    
                    try
                    {
                        // Saved on every call, even when nothing changed.
                        xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);
                    }
                    catch (Exception exp)
                    {
                        if (exp is System.IO.IOException)
                        {
                            bool flagTemp = true;
                            int counter = 1;
                            while (flagTemp)
                            {
                                Thread.Sleep(counter * 75);
                                counter = counter + 1;
                                if (counter > 50)
                                {
                                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                    break;
                                }

                                try
                                {
                                    xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);
                                    flagTemp = false;
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            System.Threading.Thread.Sleep(100);
                            xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);                            
                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Inserts the deleted events to xml file.
        /// </summary>
        /// <param name="eventID">Event Id</param>
        /// <param name="googleUri">Google uri</param>
        /// <returns>True - If successfull. False - If it fails.</returns>
        public bool InsertDeletedEvent(string eventID, string googleUri)
        {
            try
            {
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.DeletedEventsFile);

                if (xdocEvents != null && eventID != null)
                {
                    ////Fetch event node.
                    XmlElement xRoot = xdocEvents.DocumentElement;
                    // Adds an entry only when none exists for the Id; an existing entry is left
                    // unchanged.
                    XmlNode xEventNode = xRoot.SelectSingleNode("/DataRoot/Event[Id=" + XPathLiteral(eventID) + "]");

                    if (xEventNode == null)
                    {
                        XmlElement xNewEvent = xdocEvents.CreateElement("Event");

                        // A missing uri is stored as 'None'. The Windows side is always 'None'
                        // here, so only the Google side stays pending; with both 'None' the entry
                        // is found only by the default Id search in GetDeletedEventIDs.
                        if (string.IsNullOrEmpty(googleUri))
                        {
                            googleUri = "None";
                        }

                        // Values are escaped before being concatenated into the entry's markup.
                        xNewEvent.InnerXml = "<Id>" + EscapeText(eventID) + "</Id><GoogleUri>" + EscapeText(googleUri) + "</GoogleUri><VistaCalendarId>None</VistaCalendarId>";
                        xRoot.AppendChild(xNewEvent);
                    }

                    //// Save event to file - DeletedEvents.xml                    
                    try
                    {
                        xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);
                    }
                    catch (Exception exp)
                    {
                        if (exp is System.IO.IOException)
                        {
                            bool flagTemp = true;
                            int counter = 1;
                            while (flagTemp)
                            {
                                Thread.Sleep(counter * 75);
                                counter = counter + 1;
                                if (counter > 50)
                                {
                                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                    break;
                                }

                                try
                                {
                                    xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);
                                    flagTemp = false;
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            System.Threading.Thread.Sleep(100);
                            xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);                            
                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// This methods updates an repeatable event with new properties.
        /// </summary>
        /// <param name="objEvent">Event object.</param>
        /// <param name="xdocEvent">Xml document.</param>
        /// <returns>True - If succeess. False - If it fails.</returns>
        public bool UpdateGoogleEvent(EventObject objEvent, ref XmlDocument xdocEvent)
        {
            try
            {
                List<EmailObject> objEmails = new List<EmailObject>();
                
                // Set only after a successful load, so the save at the end happens only when this
                // call loaded the document itself.
                bool xmlEventToBeLoadedFlag = false;
                //// if xml is not loaded outside, then load the xml in this method.
                if (xdocEvent == null)
                {
                    try
                    {
                        xdocEvent = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                        xmlEventToBeLoadedFlag = true;
                    }
                    catch (Exception exp)
                    {
                        LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                        // A load failure becomes FileNotFoundException, which the outer catch
                        // reports as false.
                        throw new System.IO.FileNotFoundException("File Not Found - Events.xml");
                    }
                }

                if (xdocEvent != null && objEvent != null)
                {
                    XmlElement RootElement = xdocEvent.DocumentElement;

                    XmlElement xEvent;

                    //// Getting xml event element
                    XmlNode xNode = RootElement.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(objEvent.Id) + "]");

                    // Found by Id only; unlike WriteToXML there is no GoogleId fallback here, and
                    // a missing event returns false.
                    if (xNode == null)
                    {
                        return false;
                    }

                    xEvent = (XmlElement)xNode;

                    // The stored version of the event, used for the sync-thread merge below and
                    // for email selection.
                    BelreRio.Objects.EventObject objCasheEvent = this.objFormatConversion.ConvertToEventObject(xNode);
                    // Unless boolOverwriteEvent is set, a sync thread keeps the stored data while
                    // its flags show it still has to go out. On gcalsync this happens when the
                    // stored event needs a Google sync or the account settings changed, and only
                    // the incoming Uri is taken. On wcalsync it happens when the stored event
                    // needs an app-calendar sync, and the stored data is kept entirely.
                    if (!common.boolOverwriteEvent)
                    {
                        if (Thread.CurrentThread.Name != null)
                        {
                            if (Thread.CurrentThread.Name.ToLowerInvariant() == "GCAlSync".ToLowerInvariant())
                            {
                                if (objCasheEvent.SyncToGCalNeeded || BelreRio.CommonControls.Common.HasAccountSettingsChanged)
                                {
                                    objCasheEvent.Uri = objEvent.Uri;
                                    objEvent = objCasheEvent;
                                }
                            }
                            else if (Thread.CurrentThread.Name.ToLowerInvariant() == "WCAlSync".ToLowerInvariant())
                            {
                                if (objCasheEvent.SyncToAppCalNeeded)
                                {
                                    objEvent = objCasheEvent;
                                }
                            }
                        }
                    }

                    if (xEvent != null)
                    {
                        XmlElementEx xEventEx = new XmlElementEx(xEvent);

                        // UpdateDate and the sync flags always follow objEvent, which after the
                        // merge may be the stored event.
                        xEvent.SetAttribute("UpdateDate", objEvent.Updated.ToString("yyyyMMddHHmmss"));
                        xEvent.SetAttribute("ACalSync", objEvent.SyncToAppCalNeeded.ToString());
                        xEvent.SetAttribute("GCalSync", objEvent.SyncToGCalNeeded.ToString());
                        xEvent.SetAttribute("WCalSync", objEvent.SyncToWinCalNeeded.ToString());

                        // Each field below follows one pattern: write into the existing element or
                        // append a new one at the end of the Event. Description differs in that an
                        // invalid value blanks the existing element.
                        string EventDescription = CommonDataFunctions.ModifyString(objEvent.Description);
                        if (common.ValidateEventObjectProperty(EventDescription))
                        {
                            if (common.CheckTagExists("EventDescription", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("EventDescription").InnerXml = EventDescription;
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("EventDescription");
                                oNode.InnerXml = EventDescription;
                                xEvent.AppendChild(oNode);
                            }
                        }
                        else
                        {
                            xEventEx.GetFirstElementByTagName("EventDescription").InnerXml = "";
                        }

                        // An invalid title leaves the stored title unchanged.
                        string EventTitle = CommonDataFunctions.ModifyString(objEvent.Title);
                        if (common.ValidateEventObjectProperty(EventTitle))
                        {
                            if (common.CheckTagExists("EventTitle", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("EventTitle").InnerXml = EventTitle;
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("EventTitle");
                                oNode.InnerXml = EventTitle;
                                xEvent.AppendChild(oNode);
                            }
                        }

                        // A date equal to the calendar's minimum supported value counts as unset
                        // and is skipped. Otherwise it is written as 'yyyy-MM-dd HH:mm' with ':'
                        // restored, matching the range queries.
                        if (objEvent.Date_To != CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                        {
                            if (common.CheckTagExists("EventDateTo", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("EventDateTo").InnerXml = objEvent.Date_To.ToString("yyyy-MM-dd HH:mm").Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, ":");
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("EventDateTo");
                                oNode.InnerXml = objEvent.Date_To.ToString();
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (objEvent.Date_From != CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                        {
                            if (common.CheckTagExists("EventDateFrom", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("EventDateFrom").InnerXml = objEvent.Date_From.ToString("yyyy-MM-dd HH:mm").Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, ":");
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("EventDateFrom");
                                oNode.InnerXml = objEvent.Date_From.ToString();
                                xEvent.AppendChild(oNode);
                            }
                        }

                        // Time text is written with the culture's separator replaced by ':';
                        // setting InnerText escapes it automatically.
                        if (!string.IsNullOrEmpty(objEvent.Time_To))
                        {
                            if (common.CheckTagExists("EventTimeTo", xEventEx))
                            {
                                xEvent.GetElementsByTagName("EventTimeTo").Item(0).InnerText = objEvent.Time_To.Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator.ToString(), ":");
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("EventTimeTo");
                                oNode.InnerText = objEvent.Time_To.Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator.ToString(), ":");
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (objEvent.Time_From != string.Empty)
                        {
                            if (common.CheckTagExists("EventTimeFrom", xEventEx))
                            {
                                xEvent.GetElementsByTagName("EventTimeFrom").Item(0).InnerText = objEvent.Time_From.Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator.ToString(), ":");
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("EventTimeFrom");
                                oNode.InnerText = objEvent.Time_From.Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator.ToString(), ":");
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (common.ValidateEventObjectProperty(objEvent.EventTypeId.ToString()))
                        {
                            if (common.CheckTagExists("EventTypeId", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("EventTypeId").InnerXml = objEvent.EventTypeId.ToString();
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("EventTypeId");
                                oNode.InnerXml = objEvent.EventTypeId.ToString();
                                xEvent.AppendChild(oNode);
                            }
                        }

                        // Location and the other fields set through InnerText are escaped by the
                        // DOM, so EscapeText isn't needed for them.
                        if (common.ValidateEventObjectProperty(objEvent.Where))
                        {
                            if (common.CheckTagExists("Location", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("Location").InnerText = objEvent.Where;
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("Location");
                                oNode.InnerText = objEvent.Where;
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (common.ValidateEventObjectProperty(objEvent.IsRecurring.ToString()))
                        {
                            if (common.CheckTagExists("IsRecurring", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("IsRecurring").InnerXml = objEvent.IsRecurring.ToString();
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("IsRecurring");
                                oNode.InnerXml = objEvent.IsRecurring.ToString();
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (objEvent.Reminder.ToString() != string.Empty && objEvent.Reminder.ToString() != null && objEvent.Reminder.ToString() != string.Empty)
                        {
                            if (common.CheckTagExists("Reminder", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("Reminder").InnerText = objEvent.Reminder.ToString();
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("Reminder");
                                oNode.InnerText = objEvent.Reminder.ToString();
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (common.ValidateEventObjectProperty(objEvent.IsAllDay.ToString()))
                        {
                            if (common.CheckTagExists("IsAllDay", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("IsAllDay").InnerXml = objEvent.IsAllDay.ToString();
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("IsAllDay");
                                oNode.InnerXml = objEvent.IsAllDay.ToString();
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (common.ValidateEventObjectProperty(objEvent.Uri))
                        {
                            if (common.CheckTagExists("URI", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("URI").InnerText = objEvent.Uri;
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("URI");
                                oNode.InnerText = objEvent.Uri;
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (common.ValidateEventObjectProperty(objEvent.TimeZone))
                        {
                            if (common.CheckTagExists("TimeZone", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("TimeZone").InnerText = objEvent.TimeZone;
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("TimeZone");
                                oNode.InnerText = objEvent.TimeZone;
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (common.ValidateEventObjectProperty(objEvent.ZoneOffset))
                        {
                            if (common.CheckTagExists("TimeZoneOffset", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("TimeZoneOffset").InnerText = objEvent.ZoneOffset;
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("TimeZoneOffset");
                                oNode.InnerText = objEvent.ZoneOffset;
                                xEvent.AppendChild(oNode);
                            }
                        }

                        // Emails are saved to their own file immediately. An email list of exactly
                        // 'None' clears the event's entry, while an empty list leaves the stored
                        // emails alone.
                        if (!string.IsNullOrEmpty(objEvent.UserEmailList))
                        {
                            if (objEvent.UserEmailList != "None")
                            {
                                objEmails = this.GetEmailAddressList(objEvent, objCasheEvent);
                                this.SaveEmailaddress(objEmails, objEvent.Id);
                            }
                            else
                            {
                                this.SaveEmailaddress(null, objEvent.Id);
                            }
                        }

                        if (common.ValidateEventObjectProperty(objEvent.TimeZoneName))
                        {
                            if (common.CheckTagExists("TimeZoneName", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("TimeZoneName").InnerText = objEvent.TimeZoneName;
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("TimeZoneName");
                                oNode.InnerText = objEvent.TimeZoneName;
                                xEvent.AppendChild(oNode);
                            }
                        }

                        //// If the user changes the repeat option to None, mark the event so the repeated instances get removed.
                        if (objEvent.Repeat.ToString().Length > 0)
                        {
                            if (common.CheckTagExists("Repeat", xEventEx))
                            {
                                // The marker turns True only when Repeat changes to NONE on an
                                // event with a Google id.
                                if (objEvent.Repeat.ToString().ToLowerInvariant() == BelreRio.Objects.EventObject.Repetition.NONE.ToString().ToLowerInvariant()
                                    && xEventEx.GetFirstElementByTagName("Repeat").InnerXml.ToLowerInvariant() != objEvent.Repeat.ToString().ToLowerInvariant()
                                    && objEvent.GoogleId != string.Empty && objEvent.GoogleId.ToLowerInvariant() != "none")
                                {
                                    objEvent.IsRecurecneChangedtoNone = true;
                                }

                                // The attribute is rewritten from the object's flag on every
                                // update, so an object carrying False resets it.
                                xEvent.SetAttribute("IsRecurecneChangedtoNone", objEvent.IsRecurecneChangedtoNone.ToString());
                                xEventEx.GetFirstElementByTagName("Repeat").InnerXml = objEvent.Repeat.ToString();
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("Repeat");
                                oNode.InnerXml = objEvent.Repeat.ToString();
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (objEvent.AlarmId.ToString() != string.Empty && objEvent.AlarmId.ToString() != null && objEvent.AlarmId.ToString() != string.Empty)
                        {
                            if (common.CheckTagExists("AlarmId", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("AlarmId").InnerXml = objEvent.AlarmId.ToString();
                            }
                            else
                            {
                                XmlElement oNode = xdocEvent.CreateElement("AlarmId");
                                oNode.InnerXml = objEvent.AlarmId.ToString();
                                xEvent.AppendChild(oNode);
                            }
                        }

                        if (common.ValidateEventObjectProperty(objEvent.EventUIType.ToString()))
                        {
                            if (common.CheckTagExists("EventUITypes", xEventEx))
                            {
                                xEventEx.GetFirstElementByTagName("EventUITypes").InnerXml = objEvent.EventUIType.ToString();
                            }
                            else
                            {
                                XmlElement eventUINode = xdocEvent.CreateElement("EventUITypes");
                                eventUINode.InnerXml = objEvent.EventUIType.ToString();
                                xEvent.AppendChild(eventUINode);
                            }
                        }
                        
                        // Saves only when this call loaded the document; the WriteToXML callers
                        // save their own copy.
                        if (xmlEventToBeLoadedFlag)
                        {
                            try
                            {
                                xdocEvent.Save(CommonDataFunctions.EventsFile);
                            }
                            catch (Exception exp)
                            {
                                if (exp is System.IO.IOException)
                                {
                                    bool flagTemp = true;
                                    int counter = 1;
                                    while (flagTemp)
                                    {
                                        Thread.Sleep(counter * 75);
                                        counter = counter + 1;
                                        if (counter > 50)
                                        {
                                            LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                            break;
                                        }

                                        try
                                        {
                                            xdocEvent.Save(CommonDataFunctions.EventsFile);
                                            flagTemp = false;
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                else
                                {
                                    xdocEvent.Save(CommonDataFunctions.EventsFile);
                                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                }
                            }

                        }

                        // True once the element was updated, whether or not it was saved here.
                        return true;
                    }

                    return false;
                }

                return false;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Builds one EmailObject per address in objEvent.UserEmailList and decides IsSelected from
        /// the attachment lists, the optional stored version of the event and the current thread's
        /// name.
        /// </summary>
        private List<EmailObject> GetEmailAddressList(EventObject objEvent, EventObject objOtherEvent)
        {
            List<EmailObject> objEmails = new List<EmailObject>();
            try
            {
                // Splitting on ';' keeps empty pieces, so 'a@x;b@y;' yields three entries, the
                // last one empty.
                string[] strEmailList = objEvent.UserEmailList.Split(';');
                string[] strEmailListWithAttachment = new string[0];
                if (!string.IsNullOrEmpty(objEvent.UserEmailListWithAttachment))
                {
                    strEmailListWithAttachment = objEvent.UserEmailListWithAttachment.Split(';');
                }

                for (int i = 0; i < strEmailList.Length; i++)
                {
                    EmailObject objEmail = new EmailObject();
                    objEmail.Content = strEmailList[i].ToString();
                    if (strEmailListWithAttachment.Length > 0)
                    {
                        // Selection is a substring test against the whole ';'-joined attachment
                        // text.
                        if (objEvent.UserEmailListWithAttachment.Length > 0 && objEvent.UserEmailListWithAttachment.Contains(objEmail.Content.ToString()))
                        {
                            objEmail.IsSelected = true;
                        }
                    }
                    else
                    {
                        objEmail.IsSelected = false;
                    }

                    // With a stored event to compare against, an address the stored event already
                    // had is set to selected only on the two sync threads or the thread named
                    // 'IXDAVIA Reminder Service', and only when it is in the stored attachment
                    // list; otherwise it keeps the value set above. An address the stored event
                    // didn't have is always selected.
                    if (objOtherEvent != null)
                    {
                        if (objOtherEvent.UserEmailListWithAttachment.Contains(objEmail.Content.ToString()) || objOtherEvent.UserEmailList.Contains(objEmail.Content.ToString()))
                        {
                            if (Thread.CurrentThread.Name != null)
                            {
                                if (((Thread.CurrentThread.Name.ToLowerInvariant() == "GCAlSync".ToLowerInvariant()) || (Thread.CurrentThread.Name.ToLowerInvariant() == "WCAlSync".ToLowerInvariant()) || (Thread.CurrentThread.Name.ToLowerInvariant() == "IXDAVIA Reminder Service".ToLowerInvariant())) && objOtherEvent.UserEmailListWithAttachment.Contains(objEmail.Content.ToString()))
                                {
                                    objEmail.IsSelected = true;
                                }
                            }
                        }
                        else
                        {
                            objEmail.IsSelected = true;
                        }
                    }
                    else
                    {
                        // Without a stored event, the sync and reminder threads select every
                        // address, and other threads keep the attachment-based value.
                        if (Thread.CurrentThread.Name != null)
                        {
                            if ((Thread.CurrentThread.Name.ToLowerInvariant() == "GCAlSync".ToLowerInvariant()) || (Thread.CurrentThread.Name.ToLowerInvariant() == "WCAlSync".ToLowerInvariant()) || (Thread.CurrentThread.Name.ToLowerInvariant() == "IXDAVIA Reminder Service".ToLowerInvariant()))
                            {
                                objEmail.IsSelected = true;
                            }
                        }
                    }

                    objEmails.Add(objEmail);
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }

            // A failure part-way returns the addresses built so far.
            return objEmails;
        }

        /// <summary>
        /// Updates App last updated date after SYnchronization.
        /// </summary>
        /// <param name="dateLastUpdatedDate">Date of Last Updated.</param>
        /// <param name="strProvider">Provider Name</param>
        /// <returns>True if success. False if it fails</returns>
        public bool UpdateAppLastUpdatedDate(DateTime dateLastUpdatedDate, string strProvider)
        {
            try
            {
                bool boolSuccess = false;
                XmlDocument xdocCal = common.LoadXMLFile(CommonDataFunctions.CalendarsFile);

                XmlElement xRoot = xdocCal.DocumentElement;
                // Stored as 'yyyy-MM-dd HH:mm' with ':' restored, like event dates.
                string strUpdatedDate = dateLastUpdatedDate.ToString("yyyy-MM-dd HH:mm").Replace(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, ":");

                // The Provider attribute compares case-insensitively. Only the first matching
                // calendar is updated, and the file is saved at once; with no match nothing is
                // saved and false is returned.
                foreach (XmlNode xNode in xRoot)
                {
                    XmlElement xelem = xNode as XmlElement;
                    XmlElementEx xelemEx = new XmlElementEx(xelem);

                    ////Check for app or default
                    if (xelem.GetAttribute("Provider").ToLowerInvariant().CompareTo(strProvider.ToLowerInvariant()) == 0)
                    {
                        if (common.CheckTagExists("LastAppUpdated", xelemEx))
                        {
                            xelemEx.GetFirstElementByTagName("LastAppUpdated").InnerXml = strUpdatedDate;
                        }
                        else
                        {
                            XmlElement oNode = xdocCal.CreateElement("LastAppUpdated");
                            oNode.InnerXml = strUpdatedDate;
                            xelem.AppendChild(oNode);
                        }

                        xdocCal.Save(CommonDataFunctions.CalendarsFile);
                        boolSuccess = true;
                        break;
                    }
                }

                return boolSuccess;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Update Event Sync Attrbutes
        /// </summary>
        /// <param name="objEvent">EventObject that needed to be updated.</param>
        /// <returns>True if success. False if it fails.</returns>
        public bool UpdateEventSyncFlags(EventObject objEvent)
        {
            try
            {
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                if (xdocEvents != null && objEvent != null)
                {
                    XmlElement xEvents = xdocEvents.DocumentElement;

                    ////Check if Event exists by id
                    XmlElement xEventNode = (XmlElement)xEvents.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(objEvent.Id) + "]");

                    // Returns false when the event isn't in the store.
                    if (xEventNode != null)
                    {
                        ////Update attributes
                        xEventNode.SetAttribute("ACalSync", objEvent.SyncToAppCalNeeded.ToString());
                        xEventNode.SetAttribute("GCalSync", objEvent.SyncToGCalNeeded.ToString());
                        xEventNode.SetAttribute("WCalSync", objEvent.SyncToWinCalNeeded.ToString());

                        ////Save the events.xml
                        try
                        {
                            xdocEvents.Save(CommonDataFunctions.EventsFile);
                        }
                        catch (System.IO.IOException exp)
                        {
                            if (exp != null)
                            {
                                // On IOException there is one retry after 100 ms; a second failure
                                // is only logged, and the method still returns true.
                                System.Threading.Thread.Sleep(100);

                                try
                                {
                                    xdocEvents.Save(CommonDataFunctions.EventsFile);
                                }
                                catch (Exception ex)
                                {
                                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                                }
                            }
                            else
                            {
                                xdocEvents.Save(CommonDataFunctions.EventsFile);
                                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            }
                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Update the deleted events from ICS
        /// Synchronizationg the remote side to local.
        /// </summary>
        /// <param name="lstAppGoogleIds">List of gogle ids of relative appointments.</param>
        /// <returns>True if success. False if it fails.</returns>
        public bool UpdateEventForGoogleId(List<string> lstAppGoogleIds)
        {
            try
            {
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                bool flagDataChanged = false;

                if ((xdocEvents != null) && (lstAppGoogleIds != null))
                {
                    foreach (string GoogleId in lstAppGoogleIds)
                    {
                        // Each entry has the form 'Id|~|GoogleId|~|Uri'. RemoveEmptyEntries drops
                        // empty parts, so all three must be non-empty; with fewer parts the index
                        // access throws and the outer catch returns false for the whole batch,
                        // leaving earlier changes unsaved.
                        string[] SplitArray = GoogleId.Split(new string[] { "|~|" }, StringSplitOptions.RemoveEmptyEntries);

                        XmlElement RootElement = xdocEvents.DocumentElement;

                        ////Check if Event exists by id
                        XmlElement xexist = (XmlElement)RootElement.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(SplitArray[0]) + "]");

                        // When the event exists: GCalSync is cleared to 'False', the cache is
                        // flagged, and then the Google id and uri are stored where they pass
                        // validation, creating their elements if missing.
                        if (xexist != null)
                        {
                            flagDataChanged = true;
                            ////Update the Event google uri
                            xexist.SetAttribute("GCalSync", "False");
                            BelreRio.CommonControls.Common.IsCacheNeedsToBeUpdateByService = true;

                            //// Check if google id exist in xml
                            XmlElementEx xEventEx = new XmlElementEx(xexist);

                            // The Google id is written only when ValidateEventObjectProperty
                            // accepts it; otherwise the stored value stays.
                            if (common.ValidateEventObjectProperty(SplitArray[1]))
                            {

                                if (common.CheckTagExists("GoogleId", xEventEx))
                                {
                                    xEventEx.GetFirstElementByTagName("GoogleId").InnerText = SplitArray[1];
                                }
                                else
                                {
                                    XmlNode xNode = xdocEvents.CreateElement("GoogleId");
                                    xNode.InnerText = SplitArray[1];
                                    xexist.AppendChild(xNode);
                                }
                            }

                            if (common.ValidateEventObjectProperty(SplitArray[2]))
                            {
                                if (common.CheckTagExists("URI", xEventEx))
                                {
                                    xEventEx.GetFirstElementByTagName("URI").InnerText = SplitArray[2];
                                }
                                else
                                {
                                    XmlNode xNode = xdocEvents.CreateElement("URI");
                                    xNode.InnerText = SplitArray[2];
                                    xexist.AppendChild(xNode);
                                }
                            }
                        }
                        else
                        {
                            // Unknown Id: recorded as deleted together with the uri, pending on
                            // the Google side only.
                            InsertDeletedEvent(SplitArray[0], SplitArray[2]);
                        }
                    }

                    if (flagDataChanged)
                    {
                        try
                        {
                            // Saved once after all entries, and only if some event was found. The
                            // retry uses the same 75 ms-step scheme, and the method returns true
                            // even if every attempt fails.
                            xdocEvents.Save(CommonDataFunctions.EventsFile);
                        }
                        catch (System.IO.IOException exp)
                        {
                            if (exp != null)
                            {
                                bool flagTemp = true;
                                int counter = 1;
                                while (flagTemp)
                                {
                                    Thread.Sleep(counter * 75);
                                    counter = counter + 1;
                                    if (counter > 50)
                                    {
                                        LorvoVan.Common.ExceptionLogger.AppendToLog(exp);                                        
                                        break;
                                    }

                                    try
                                    {
                                        xdocEvents.Save(CommonDataFunctions.EventsFile);
                                        flagTemp = false;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            else
                            {
                                xdocEvents.Save(CommonDataFunctions.EventsFile);
                                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                            }

                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {                
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// This method will delete events in xml file
        /// </summary> 
        /// <param name="objEvent">Event object.</param>
        /// <param name="xdocEvent">Xml document.</param>
        public void DeleteEvent(EventObject objEvent, XmlDocument xdocEvent)
        {
            try
            {
                // Loads and later saves only when the caller passed no document; DeleteEventList
                // relies on this so that it can save once for a whole batch.
                bool xmlEventToBeLoadedFlag = false;
                //// if xml is not loaded outside, then load the xml in this method.
                if (xdocEvent == null)
                {
                    xmlEventToBeLoadedFlag = true;
                    xdocEvent = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                }

                if (xdocEvent != null && objEvent != null)
                {
                    XmlElement RootElement = xdocEvent.DocumentElement;

                    //// Getting xml event element
                    XmlElement XmlEvent = (XmlElement)RootElement.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(objEvent.Id) + "]");

                    // Falls back to matching the GoogleId child and adopts the stored Id, so the
                    // email entry and the deleted record below use it.
                    if (XmlEvent == null && (objEvent.GoogleId.ToLowerInvariant() != "none"))
                    {
                        XmlEvent = (XmlElement)RootElement.SelectSingleNode("/DataRoot/Event[GoogleId =" + XPathLiteral(objEvent.GoogleId) + "]");

                        if (XmlEvent != null)
                        {
                            objEvent.Id = XmlEvent.Attributes["Id"].Value;
                        }
                    }

                    if (XmlEvent != null)
                    {
                        BelreRio.Objects.EventObject objCacheEvent = this.objFormatConversion.ConvertToEventObject(XmlEvent);

                        // Whether to delete depends on the thread. Unnamed threads always delete;
                        // gcalsync keeps an event the store still marks for Google sync, and
                        // wcalsync keeps one marked for Windows sync; any other thread name
                        // deletes.
                        bool DeleteforFalsepositive = true;

                        //// To allow deleting the orphant event(without a value) in XML
                        if (Thread.CurrentThread.Name == null)
                        {
                            DeleteforFalsepositive = true;
                        }
                        else if (Thread.CurrentThread.Name.ToLowerInvariant() == "gcalsync")
                        {
                            if ((objCacheEvent != null) && (objCacheEvent.SyncToGCalNeeded))
                            {
                                DeleteforFalsepositive = false;
                            }
                        }
                        else if (Thread.CurrentThread.Name.ToLowerInvariant() == "wcalsync")
                        {
                            if ((objCacheEvent != null) && (objCacheEvent.SyncToWinCalNeeded))
                            {
                                DeleteforFalsepositive = false;
                            }
                        }

                        if (DeleteforFalsepositive)
                        {
                            // The email entry is removed and its file saved at once, independently
                            // of when the events document is saved.
                            XmlDocument xdocEventEmail = common.LoadXMLFile(CommonDataFunctions.EventsEmailFile);
                            if (xdocEventEmail != null)
                            {
                                XmlElement xEmailRoot = (XmlElement)xdocEventEmail.DocumentElement.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(objEvent.Id) + "]");

                                if (xEmailRoot != null)
                                {
                                    xdocEventEmail.DocumentElement.RemoveChild(xEmailRoot);
                                    ////Save the email store file

                                    try
                                    {
                                        xdocEventEmail.Save(CommonDataFunctions.EventsEmailFile);
                                    }
                                    catch (System.IO.IOException exp)
                                    {
                                        LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                        System.Threading.Thread.Sleep(100);
                                        xdocEventEmail.Save(CommonDataFunctions.EventsEmailFile);
                                    }

                                }
                            }

                            // Carries the stored Id into the caller's object for the deleted-event
                            // record below.
                            if (objCacheEvent != null)
                            {
                                objEvent.Id = objCacheEvent.Id;
                            }

                            if (XmlEvent != null)
                            {
                                // Removed from the document; saving and publishing happen here
                                // only when this call loaded the document.
                                RootElement.RemoveChild(XmlEvent);

                                if (xmlEventToBeLoadedFlag)
                                {
                                    try
                                    {
                                        xdocEvent.Save(CommonDataFunctions.EventsFile);
                                        //// Set the common variable for cache manager.
                                        CommonControls.Common.xmlDocEvents = xdocEvent;

                                        CommonControls.Common.xmlDocEventsEmail = CommonDataFunctions.Instance.LoadXMLFile(CommonDataFunctions.EventsEmailFile);
                                    }
                                    catch (Exception exp)
                                    {
                                        if (exp is System.IO.IOException)
                                        {
                                            bool flagTemp = true;
                                            int counter = 1;
                                            while (flagTemp)
                                            {
                                                Thread.Sleep(counter * 75);
                                                counter = counter + 1;
                                                if (counter > 50)
                                                {
                                                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                                    break;
                                                }

                                                try
                                                {
                                                    xdocEvent.Save(CommonDataFunctions.EventsFile);
                                                    flagTemp = false;
                                                }
                                                catch
                                                {
                                                }
                                            }

                                        }
                                        else
                                        {
                                            LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                                            System.Threading.Thread.Sleep(100);
                                            xdocEvent.Save(CommonDataFunctions.EventsFile);
                                        }
                                    }
                                }

                                // On a sync thread the deletion is recorded for the other side:
                                // gcalsync records it when the Id or Windows id isn't 'None', and
                                // wcalsync when the Google id isn't 'None'. InsertDeletedEvent
                                // then marks the calling side as done.
                                if (!string.IsNullOrEmpty(Thread.CurrentThread.Name))
                                {
                                    if (Thread.CurrentThread.Name.ToLowerInvariant() == "gcalsync")
                                    {
                                        if ((objEvent.Id != "None") || (objEvent.VistaCalendarId != "None"))
                                        {
                                            this.InsertDeletedEvent(objEvent);
                                        }
                                    }
                                    else if (Thread.CurrentThread.Name.ToLowerInvariant() == "wcalsync")
                                    {
                                        if (objEvent.GoogleId != "None")
                                        {
                                            this.InsertDeletedEvent(objEvent);
                                        }
                                    }
                                }                                
                            }
                        }
                    }                    
                }

                // Runs for any non-null event, even when nothing was found. A named thread flags
                // the service cache, while an unnamed one flags EventsCache for refill and starts
                // a notify thread.
                if (objEvent != null)
                {
                    if (Thread.CurrentThread.Name != null)
                    {
                        BelreRio.CommonControls.Common.IsCacheNeedsToBeUpdateByService = true;
                    }
                    else
                    {
                        BelreRio.CommonControl.EventsCache.IsEventCacheNeedsToBeRefilled = true;
                        CallNotifyServiceInThread();
                    }
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }
        }

        /// <summary>
        /// Runs the notification on the calling thread, unlike CallNotifyServiceInThread.
        /// </summary>
        private void NotifyServiceOnEventDeletion()
        {
            this.NotifyService();
        }


        /// <summary>
        /// Deletes list of events.
        /// This calls the DeleteEvent() and then does saving functionality.
        /// Does not call CallNotifyService()
        /// </summary>
        /// <param name="lstEvents">List of events object.</param>
        public void DeleteEventList(List<EventObject> lstEvents)
        {
            try
            {
                // One load shared by all deletions; each DeleteEvent call receives this document
                // and doesn't save, so one save below writes them all. On an unnamed thread each
                // call still starts its own notify thread.
                XmlDocument xdocEvent = common.LoadXMLFile(CommonDataFunctions.EventsFile);
                foreach (BelreRio.Objects.EventObject objEvent in lstEvents)
                {
                    DeleteEvent(objEvent, xdocEvent);
                }

                try
                {
                    // Publishes the saved document and reloads the emails. A failure gets one
                    // retry after 100 ms, and a second failure is logged by the outer catch.
                    xdocEvent.Save(CommonDataFunctions.EventsFile);
                    //// Set the common variable for cache manager.
                    CommonControls.Common.xmlDocEvents = xdocEvent;
                    CommonControls.Common.xmlDocEventsEmail = CommonDataFunctions.Instance.LoadXMLFile(CommonDataFunctions.EventsEmailFile);
                }
                catch (Exception exp)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                    System.Threading.Thread.Sleep(100);
                    xdocEvent.Save(CommonDataFunctions.EventsFile);
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
            }
        }

        /// <summary>
        /// Deletes events from Deleted event xml
        /// </summary>
        /// <param name="strEventId">Event id of the event</param>
        /// <param name="requestType">Request type for the deleting 
        /// If it is windows calendar, then move the googleUri to NONE
        /// If it is google calendar, then mnove the windows event ID to NONE 
        /// </param>
        /// <returns>True - If success. False - If it fails.</returns>
        public bool DeleteEventFromDeletedEventXML(string strEventId, string requestType)
        {
            try
            {
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.DeletedEventsFile);

                if ((xdocEvents != null) && (strEventId != null))
                {
                    XmlElement xRoot = xdocEvents.DocumentElement;
                    XmlElement xEvent;

                    // google: finds the entry by its GoogleUri value and clears the Google side,
                    // removing the whole entry when the Windows side is already 'none'. Each
                    // change is saved at once, without retry.
                    if (requestType.ToLowerInvariant() == "google")
                    {
                        xEvent = (XmlElement)xRoot.SelectSingleNode("/DataRoot/Event[GoogleUri=" + XPathLiteral(strEventId) + "]");

                        if (xEvent != null)
                        {
                            XmlElementEx xEventEx = new XmlElementEx(xEvent);
                            if (xEventEx != null)
                            {
                                if (xEventEx.GetFirstElementByTagName("VistaCalendarId").InnerText.ToLowerInvariant() == "none")
                                {
                                    xRoot.RemoveChild(xEvent);
                                    xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);
                                    return true;
                                }
                                else
                                {
                                    xEventEx.GetFirstElementByTagName("GoogleUri").InnerXml = "None";
                                    xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);
                                    return true;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (requestType.ToLowerInvariant() == "windows")
                    {
                        // windows: finds the entry by its Id child and clears the Windows side,
                        // removing the entry when the Google side is already 'none'.
                        xEvent = (XmlElement)xRoot.SelectSingleNode("/DataRoot/Event[Id=" + XPathLiteral(strEventId) + "]");

                        if (xEvent != null)
                        {
                            XmlElementEx xEventEx = new XmlElementEx(xEvent);
                            if (xEventEx != null)
                            {
                                if (xEventEx.GetFirstElementByTagName("GoogleUri").InnerText.ToLowerInvariant() == "none")
                                {
                                    xRoot.RemoveChild(xEvent);
                                    xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);
                                    return true;
                                }
                                else
                                {
                                    xEventEx.GetFirstElementByTagName("VistaCalendarId").InnerXml = "None";
                                    xdocEvents.Save(CommonDataFunctions.DeletedEventsFile);
                                    return true;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Any other request type changes nothing.
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Gets the Email Address list for the Event Id.
        /// </summary>
        /// <param name="EventId">Event id of event.</param>
        /// <returns>List of email.</returns>
        public List<EmailObject> GetEmailAddresses(string EventId)
        {
            try
            {
                XmlDocument xdocEmail = common.LoadXMLFile(CommonDataFunctions.EventsEmailFile);

                if ((xdocEmail == null) || (xdocEmail.DocumentElement == null))
                {
                    // Null covers a missing file, a missing entry for the Id and an entry without
                    // Email children; an empty list is never returned.
                    return null;
                }

                XmlElement xRoot = xdocEmail.DocumentElement;

                XmlElement xEventRoot = (XmlElement)xRoot.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(EventId) + "]");

                List<EmailObject> objEmails = new List<EmailObject>();
                if (xEventRoot != null)
                {
                    XmlNodeList xNodeEmail = xEventRoot.GetElementsByTagName("Email");

                    if (xNodeEmail.Count > 0)
                    {
                        for (int count = 0; count < xNodeEmail.Count; count++)
                        {
                            EmailObject objEmail = new EmailObject();

                            objEmail.Content = xNodeEmail.Item(count).InnerText;
                            objEmail.IsSelected = false;
                            // Selection is read from the element's first attribute, whatever its
                            // name. Any value other than 'false', in any case, selects the
                            // address, and an Email without attributes stays unselected.
                            if (xNodeEmail.Item(count).Attributes.Count > 0 && xNodeEmail.Item(count).Attributes[0].Value.ToLowerInvariant() != "false")
                            {
                                objEmail.IsSelected = true;
                            }

                            objEmails.Add(objEmail);
                        }

                        return objEmails;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// Delete a single email for an event.
        /// </summary>
        /// <param name="strEmailAddress">Email address needs to be deleted.</param>
        /// <param name="EventId">Event id of event.</param>
        /// <returns>True - If success. False - If it fails.</returns>
        public bool DeleteEmailAddress(string strEmailAddress, string EventId)
        {
            try
            {
                XmlDocument xdocEventEmail = common.LoadXMLFile(CommonDataFunctions.EventsEmailFile);
                XmlElement xRoot = xdocEventEmail.DocumentElement;
                bool flag = false;
                XmlElement xEventEmail = (XmlElement)xRoot.SelectSingleNode("/DataRoot/Event[@Id=" + XPathLiteral(EventId) + "]");
                if (xEventEmail != null)
                {
                    //// Must return the status at this stage
                    XmlNodeList xNodeEmail = xEventEmail.GetElementsByTagName("Email");
                    if (xNodeEmail.Count > 0)
                    {
                        // Removes the whole entry when it holds a single Email equal to the
                        // address, or when the address is null or empty, which deletes every
                        // address of the event.
                        if ((xNodeEmail.Count == 1 && xNodeEmail.Item(0).InnerText == strEmailAddress) || (string.IsNullOrEmpty(strEmailAddress)))
                        {
                            xRoot.RemoveChild(xEventEmail);
                            flag = true;
                        }
                        else
                        {
                            ////Get the email store from the root
                            for (int count = 0; count < xNodeEmail.Count; count++)
                            {
                                XmlElement xEmail = (XmlElement)xNodeEmail.Item(count);

                                string userEmails = xEmail.InnerText;
                                // Otherwise removes the first Email whose text equals the address
                                // under the culture-sensitive CompareTo, and the loop stops there.
                                if (strEmailAddress.CompareTo(userEmails) == 0)
                                {
                                        xEventEmail.RemoveChild(xEmail);
                                        flag = true;
                                        break;                                    
                                }
                            }
                        }

                        ////Save the email store to the xml file
                        xdocEventEmail.Save(CommonDataFunctions.EventsEmailFile);

                        // The file is saved even when nothing matched; flag tells whether anything
                        // was removed.
                        return flag;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Saves the email address to xml file.
        /// </summary>
        /// <param name="LstEmail">List of email object.</param>
        /// <param name="EventId">Event id of event need to modify with other email addresses.</param>
        /// <returns>True if success. False if it fails.</returns>
        public bool SaveEmailaddress(List<EmailObject> LstEmail, string EventId)
        {
            try
            {
                XmlDocument xdocEmail = common.LoadXMLFile(CommonDataFunctions.EventsEmailFile);
                bool blnReturn = true;
                if (xdocEmail != null)
                {
                    ////Fetch event node.
                    XmlElement xRoot = xdocEmail.DocumentElement;

                    string EventXPath = "/DataRoot/Event[@Id=" + XPathLiteral(EventId) + "]";
                    XmlElement xEvent = (XmlElement)xRoot.SelectSingleNode(EventXPath);

                    // Any existing entry for the Id is removed entirely, so this call replaces the
                    // event's emails rather than merging them.
                    if (xEvent != null)
                    {
                        XmlNodeList nodeList = xEvent.GetElementsByTagName("Email");
                        for (int EmailIndex = 0; EmailIndex < nodeList.Count; EmailIndex++)
                        {
                            xEvent.RemoveChild(nodeList[EmailIndex]);
                        }

                        xRoot.RemoveChild(xEvent);
                    }

                    if (LstEmail != null)
                    {
                        // Addresses are sorted by text with the culture-aware String.Compare
                        // before writing, and the caller's list is sorted in place.
                        if (LstEmail.Count > 0)
                        {
                            ////Sort the email addresses before writing them to the xml.
                            LstEmail.Sort(delegate(EmailObject emailObject1, EmailObject emailObject2) { return String.Compare(emailObject1.Content.ToString(),emailObject2.Content.ToString()); });

                            xEvent = xdocEmail.DocumentElement;
                            XmlElement xNewEmail = xdocEmail.CreateElement("Event");

                            //// New event element
                            xNewEmail.SetAttribute("Id", EventId.ToString());

                            xdocEmail.DocumentElement.AppendChild(xNewEmail);
                            // Re-selects the new entry by absolute path from the root.
                            xEvent = (XmlElement)xEvent.SelectSingleNode(EventXPath);

                            for (int i = 0; i < LstEmail.Count; i++)
                            {
                                XmlElement newEmail = xdocEmail.CreateElement("Email");
                                newEmail.InnerText = LstEmail[i].Content.ToString();
                                // IsSelected is stored as 'True' or 'False' text, which
                                // GetEmailAddresses reads back from the first attribute.
                                newEmail.SetAttribute("IsSelected", LstEmail[i].IsSelected.ToString());
                                xEvent.AppendChild(newEmail);
                            }
                        }
                    }
                    else
                    {
                        // A null list leaves the event without an entry and writes a log line; an
                        // empty list does the same without logging.
                        LorvoVan.Common.ExceptionLogger.AppendToLog("Encountered \"none\" event id @ SaveEmail()");
                    }

                    ////Save the attributes to file - EventEmail.xml
                    try
                    {
                        xdocEmail.Save(CommonDataFunctions.EventsEmailFile);
                        // After saving, the shared email document is reloaded from disk.
                        CommonControls.Common.xmlDocEventsEmail = CommonDataFunctions.Instance.LoadXMLFile(CommonDataFunctions.EventsEmailFile);
                    }
                    catch (System.IO.IOException exp)
                    {
                        if (exp != null)
                        {
                            // One retry after 100 ms; a second failure is only logged, and true is
                            // still returned.
                            System.Threading.Thread.Sleep(100);

                            try
                            {
                                xdocEmail.Save(CommonDataFunctions.EventsEmailFile);
                            }
                            catch (Exception ex)
                            {
                                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                            }
                        }
                        else
                        {
                            xdocEmail.Save(CommonDataFunctions.EventsEmailFile);
                            LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                        }
                    }
                }
                else
                {
                    blnReturn = false;
                }

                return blnReturn;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Get Eventtype from Eventtype.xml
        /// </summary>
        /// <returns>List of events.</returns>
        public List<EventTypeObject> GetEventType()
        {
            try
            {
                XmlDocument xdocEventType = new XmlDocument();

                // Builds one list in memory: built-in types from a resource string first, then
                // user types from the event-type file, then everything sorted.
                XmlNode newNode = xdocEventType.CreateXmlDeclaration("1.0", "UTF-8", null);
                xdocEventType.AppendChild(newNode);

                XmlNode eventListRoot = xdocEventType.CreateElement("DataRoot");
                xdocEventType.AppendChild(eventListRoot);

                // Reads the WPF application resource EK_EventType, so it needs a running
                // Application; without one Application.Current is null and the method returns null
                // from the catch.
                string EventTypeResourceString = System.Windows.Application.Current.FindResource("EK_EventType").ToString();

                if (!string.IsNullOrEmpty(EventTypeResourceString.Trim()))
                {
                    // Entries are separated by ';', each in the form 'id,color,name'; e.g.
                    // '3,Blue,Work' gives Id 3, Color Blue and Name Work. Every entry needs three
                    // parts, so an empty piece, such as one after a trailing ';', throws and the
                    // method returns null.
                    string[] arrEventType = EventTypeResourceString.Split(new char[] { ';' });

                    for (int i = 0; i < arrEventType.Length; i++)
                    {
                        string[] strType = arrEventType[i].Split(new char[] { ',' });
                        XmlNode xEventType = xdocEventType.CreateElement("EventType");
                        XmlAttribute xEventTypeId = xdocEventType.CreateAttribute("Id");
                        xEventTypeId.Value = strType[0].ToString();
                        xEventType.Attributes.Append(xEventTypeId);
                        XmlAttribute xEventTypeName = xdocEventType.CreateAttribute("Name");
                        xEventTypeName.Value = strType[2].ToString();
                        xEventType.Attributes.Append(xEventTypeName);
                        XmlAttribute xEventTypeColor = xdocEventType.CreateAttribute("Color");
                        xEventTypeColor.Value = strType[1].ToString();
                        xEventType.Attributes.Append(xEventTypeColor);
                        XmlAttribute xEventTypeIsDefault = xdocEventType.CreateAttribute("IsDefault");
                        // Built-in types are always marked default and carry no TextColor, which
                        // reads back as empty.
                        xEventTypeIsDefault.Value = "true";
                        xEventType.Attributes.Append(xEventTypeIsDefault);
                        eventListRoot.AppendChild(xEventType);
                    }

                    // Publishes the built-in count plus one through
                    // CommonDataFunctions.intMinEventTypeId; e.g. 4 built-in types give 5.
                    CommonDataFunctions.intMinEventTypeId = arrEventType.Length + 1;
                }

                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventTypeFile);
                if (xdocEvents != null)
                {
                    XmlElement xEvent = xdocEvents.DocumentElement;
                    if (xEvent != null)
                    {
                        XmlNodeList xNodeEvent = xEvent.SelectNodes("/DataRoot/EventType");

                        if (xNodeEvent != null)
                        {
                            int intCount = xNodeEvent.Count;
                            if (intCount > 0)
                            {
                                for (int i = 0; i < intCount; i++)
                                {
                                    xEvent = (XmlElement)xNodeEvent.Item(i);

                                    XmlNode xEventType = xdocEventType.CreateElement("EventType");
                                    XmlAttribute xEventTypeId = xdocEventType.CreateAttribute("Id");
                                    // User types copy their stored attributes, including TextColor
                                    // and IsDefault.
                                    xEventTypeId.Value = xEvent.GetAttribute("Id");
                                    xEventType.Attributes.Append(xEventTypeId);
                                    XmlAttribute xEventTypeName = xdocEventType.CreateAttribute("Name");
                                    xEventTypeName.Value = xEvent.GetAttribute("Name");
                                    xEventType.Attributes.Append(xEventTypeName);
                                    XmlAttribute xEventTypeColor = xdocEventType.CreateAttribute("Color");
                                    xEventTypeColor.Value = xEvent.GetAttribute("Color");
                                    xEventType.Attributes.Append(xEventTypeColor);
                                    XmlAttribute xEventTextColor = xdocEventType.CreateAttribute("TextColor");
                                    xEventTextColor.Value = xEvent.GetAttribute("TextColor");
                                    xEventType.Attributes.Append(xEventTextColor);
                                    XmlAttribute xEventTypeIsDefault = xdocEventType.CreateAttribute("IsDefault");
                                    xEventTypeIsDefault.Value = xEvent.GetAttribute("IsDefault");
                                    xEventType.Attributes.Append(xEventTypeIsDefault);
                                    eventListRoot.AppendChild(xEventType);
                                }
                            }
                        }
                    }
                }

                //// Now fetch all the event types to EventTypeObject
                XPathNavigator nav = xdocEventType.CreateNavigator();
                XPathExpression expression = null;

                expression = nav.Compile("DataRoot/EventType");

                // Sorted by Name as text in ascending order, so built-in and user types interleave
                // alphabetically.
                expression.AddSort("@Name", XmlSortOrder.Ascending, XmlCaseOrder.None, string.Empty, XmlDataType.Text);
                XPathNodeIterator iter = nav.Select(expression);

                List<EventTypeObject> lstEventTypes = new List<EventTypeObject>();

                while (iter.MoveNext())
                {
                    EventTypeObject objEventType = new EventTypeObject();
                    objEventType.Id = iter.Current.GetAttribute("Id", string.Empty).Trim();
                    objEventType.Title = iter.Current.GetAttribute("Name", string.Empty).Trim();
                    objEventType.EventColor = iter.Current.GetAttribute("Color", string.Empty).Trim();
                    objEventType.EventTextColor = iter.Current.GetAttribute("TextColor", string.Empty).Trim();
                    // IsDefault must parse as a bool; an empty or missing value throws, and the
                    // whole call returns null.
                    objEventType.IsDefault = Convert.ToBoolean(iter.Current.GetAttribute("IsDefault", string.Empty));
                    objEventType.Status = EventTypeObject.EventTypeStatus.Saved;

                    lstEventTypes.Add(objEventType);
                }

                // Null when no type exists at all, never an empty list.
                if (lstEventTypes.Count > 0)
                {
                    return lstEventTypes;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// Get a new id for Event Type.
        /// </summary>
        /// <returns>Long value of size 64 bits.</returns>
        public long GetNewEventTypeID()
        {
            try
            {
                // The current local time as a 14-digit number; e.g. 13:05:09 ends in 130509. Two
                // calls within the same second return the same id.
                return System.Convert.ToInt64(DateTime.Now.ToString("yyyyMMddHHmmss"));
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return -1;
            }
        }

        /// <summary>
        /// Inserts a new event type
        /// </summary>
        /// <param name="newEventType">EventTypeObject</param>
        /// <returns>True - If success. False - If it fails.</returns>
        public bool InsertEventType(EventTypeObject newEventType)
        {
            try
            {
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventTypeFile);

                if (xdocEvents != null && newEventType != null)
                {
                    //// Fetch event node.
                    XmlElement xRoot = xdocEvents.DocumentElement;
                    XmlElement xNewEvent;
                    XmlAttribute xEventTypeId;
                    XmlAttribute xEventTypeName;
                    XmlAttribute xEventTypeColor;
                    XmlAttribute xEventTextColor;
                    XmlAttribute xEventTypeIsDefault;

                    //// New event element
                    xNewEvent = xdocEvents.CreateElement("EventType");

                    xEventTypeId = xdocEvents.CreateAttribute("Id");
                    xEventTypeId.Value = newEventType.Id;
                    xNewEvent.SetAttributeNode(xEventTypeId);

                    xEventTypeName = xdocEvents.CreateAttribute("Name");
                    xEventTypeName.Value = newEventType.Title;
                    xNewEvent.SetAttributeNode(xEventTypeName);

                    xEventTypeColor = xdocEvents.CreateAttribute("Color");
                    xEventTypeColor.Value = newEventType.EventColor;
                    xNewEvent.SetAttributeNode(xEventTypeColor);
                    
                    xEventTextColor = xdocEvents.CreateAttribute("TextColor");
                    xEventTextColor.Value = newEventType.EventTextColor;
                    xNewEvent.SetAttributeNode(xEventTextColor);
                    
                    xEventTypeIsDefault = xdocEvents.CreateAttribute("IsDefault");
                    // IsDefault is stored in lower case, which Convert.ToBoolean accepts when it
                    // is read back.
                    xEventTypeIsDefault.Value = newEventType.IsDefault.ToString().ToLowerInvariant();
                    xNewEvent.SetAttributeNode(xEventTypeIsDefault);
                    
                    xRoot.AppendChild(xNewEvent);

                    // Appended without checking for an existing Id and saved at once, without
                    // retry.
                    xdocEvents.Save(CommonDataFunctions.EventTypeFile);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Deletes event type.
        /// </summary>
        /// <param name="EventTypeItem">EventTypeObject needs to be deleted.</param>
        /// <returns>True - If Success. False - If it fails.</returns>
        public bool DeleteEventType(EventTypeObject EventTypeItem)
        {
            try
            {
                XmlDocument xdocEventType = common.LoadXMLFile(CommonDataFunctions.EventTypeFile);
                XmlElement xRoot = xdocEventType.DocumentElement;
                XmlNodeList xEventTypeNodes = xRoot.SelectNodes("/DataRoot/EventType");

                if (xEventTypeNodes != null)
                {
                    if (xEventTypeNodes.Count > 0)
                    {
                        bool flag = false;
                        for (int count = 0; count < xEventTypeNodes.Count; count++)
                        {
                            XmlElement xEventType = (XmlElement)xEventTypeNodes.Item(count);

                            string name = xEventType.GetAttribute("Name");
                            string color = xEventType.GetAttribute("Color");
                            // Every element's IsDefault and Id are parsed while scanning, so a
                            // non-boolean or non-numeric value throws and the call returns false.
                            bool isDefault = Convert.ToBoolean(xEventType.GetAttribute("IsDefault"));
                            long id = Convert.ToInt64(xEventType.GetAttribute("Id"));

                            // Removes the first element with the same numeric Id and the same Name
                            // and Color that isn't marked default.
                            if (id == Convert.ToInt64(EventTypeItem.Id) && !isDefault && name == EventTypeItem.Title && color == EventTypeItem.EventColor)
                            {
                                xRoot.RemoveChild(xEventType);
                                flag = true;
                                break;
                            }
                        }

                        // Saved even when nothing was removed; the return value tells whether
                        // anything was.
                        xdocEventType.Save(CommonDataFunctions.EventTypeFile);
                        return flag;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// ************************************************
        /// This method will get events filtered by the below mentioned filters.
        /// Only created for referring for the new implementation of the eventcache managagement inside the service.
        /// <param name="StartDate">startdate filter</param>
        /// <param name="EndDate">end date filter.</param>
        /// <param name="OrderBy">Order By filter.</param>
        /// <param name="Count">Count filter.</param>
        /// <param name="RepeatFilter">Repeat Filter.</param>
        /// <param name="StatusFilter">Status Filter.</param>
        /// <param name="RecurringFilter">Recurring Filter.</param>
        /// <param name="AllDayFilter">All Day Filter.</param>
        /// <param name="Author">Author</param>
        /// </summary>
        /// <returns>XML Document.</returns>
        public XmlDocument GetEventsXMLForEventCache(DateTime StartDate, DateTime EndDate, EventClass.OrderBy OrderBy, int Count, EventClass.RepeatFilter RepeatFilter, EventClass.StatusFilter StatusFilter, EventClass.RecurringFilter RecurringFilter, EventClass.AllDayFilter AllDayFilter, string Author)
        {
            try
            {
                //// Load xml file
                XmlDocument xdocEvents = common.LoadXMLFile(CommonDataFunctions.EventsFile);

                // Same four overlap clauses as GetEventsXML, without the all-day or recurring
                // filters.
                string strXPath = "DataRoot/Event[(number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  <='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  <='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >'" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath += " or (number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >='" + Convert.ToInt64(StartDate.ToString("yyyyMMdd") + "0000") + "' and number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':','')) <='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) >='" + Convert.ToInt64(EndDate.ToString("yyyyMMdd") + "2400") + "')";

                strXPath = strXPath + "]";

                //// xml document to store result
                XmlDocument result = new XmlDocument();

                // Returns null when the file can't be loaded, instead of failing later.
                if (xdocEvents != null)
                {
                    result.InnerXml = "<DataRoot></DataRoot>";

                    XmlNodeList xdocList = xdocEvents.SelectNodes(strXPath);
                    XmlElement root = result.DocumentElement;

                    if (xdocList != null)
                    {
                        for (int intCtr = 0; intCtr < xdocList.Count; intCtr++)
                        {
                            root.InnerXml += xdocList[intCtr].OuterXml;
                        }
                    }

                    // Walks every event, not only repeating ones. Events whose Repeat matches none
                    // of the cases keep AddRepeatedEvent false and are skipped.
                    XmlNodeList xdocRepeatList = xdocEvents.SelectNodes("/DataRoot/Event");
                    for (int count = 0; count < xdocRepeatList.Count; count++)
                    {
                        XmlElement xmlElement = (XmlElement)xdocRepeatList.Item(count);
                        XmlElementEx xmlElementEx = new XmlElementEx(xmlElement);

                        bool AddRepeatedEvent = false;

                        EventObject eventObj = this.objFormatConversion.FetchEventFromNode(xdocRepeatList.Item(count));
                        DateTime originalstartDate = System.Convert.ToDateTime(eventObj.Date_From.ToString("yyyy-MM-dd") + " " + eventObj.Time_From);
                        DateTime repeatEnd = System.Convert.ToDateTime(eventObj.Date_To.ToString("yyyy-MM-dd") + " " + eventObj.Time_To);

                        int intOffset = 0;
                        DateTime repeatStart = originalstartDate;

                        DateTime originalEndDate = repeatEnd;

                        //// Switch case starts.
                        switch (eventObj.Repeat)
                        {
                            case EventObject.Repetition.DAILY:

                                //// If the event start date is less than or equal to current date then advance day by 1.
                                if (originalstartDate <= StartDate)
                                {
                                    AddRepeatedEvent = true;
                                }

                                // Daily placement is the same as in GetEventsXML: on StartDate
                                // when the original is earlier, otherwise on the day after the
                                // original.
                                intOffset = StartDate.Date.Subtract(originalstartDate.Date).Days;
                                if (intOffset > 0)
                                {
                                    repeatStart = StartDate;
                                }
                                else
                                {
                                    repeatStart = originalstartDate.AddDays(1);
                                    intOffset = 1;
                                }

                                repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                                xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                //// Daily events are always added, unless the range is longer than a week and the event starts inside it.
                                AddRepeatedEvent = true;
                                // Same wide-range rule as GetEventsXML: no daily copies when the
                                // range spans more than 8 days and the original start lies inside
                                // it.
                                if ((EndDate.Subtract(StartDate).Days) > 8 && (originalstartDate >= StartDate && originalstartDate <= EndDate))
                                {
                                    AddRepeatedEvent = false;
                                }

                                break;

                            case EventObject.Repetition.WEEKLY:

                                // Here the end comparison uses originalEndDate with its time
                                // rather than its date. AddMinutes(1) needs a finite EndDate, as
                                // in GetEventsXML.
                                if (originalstartDate.Date <= StartDate && originalEndDate >= EndDate.AddMinutes(1))
                                {
                                    AddRepeatedEvent = false;
                                }
                                else
                                {

                                    TimeSpan tsDifferenceOriginal = StartDate.Date.Subtract(originalstartDate.Date);
                                    TimeSpan tsDifferenceCurrentOriginal = originalEndDate.Date.Subtract(originalstartDate.Date);

                                    // Week count rounded up when the leftover days exceed the
                                    // event's length, as in GetEventsXML.
                                    intOffset = StartDate.Date.Subtract(originalstartDate.Date).Days / 7;
                                    if (tsDifferenceOriginal.Days % 7 > 0 && tsDifferenceOriginal.Days % 7 > tsDifferenceCurrentOriginal.Days)
                                    {
                                        intOffset = intOffset + 1;
                                    }

                                    if (intOffset <= 0)
                                    {
                                        intOffset = 1;
                                    }

                                    int weekDueOriginal = tsDifferenceCurrentOriginal.Days;

                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                                    repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());

                                    if (DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset).Date < StartDate.Date && repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                    {
                                        intOffset++;
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                    }

                                    // Moves one more week when the candidate still ends by
                                    // StartDate's midnight.
                                    if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                    {
                                        intOffset++;
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, intOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                                    }
                                    		
                                    xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                    xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                    if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                    {
                                        AddRepeatedEvent = true;
                                    }

                                    if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                    {
                                        AddRepeatedEvent = true;
                                    }

                                    if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                    {
                                        AddRepeatedEvent = false;
                                    }

                                    // Wide-range rule: no weekly copy when the stored occurrence
                                    // starts or ends inside the range, except the all-day case
                                    // below.
                                    if ((EndDate.Subtract(StartDate).Days) > 8)
                                    {
                                        if ((originalstartDate.Date >= StartDate && originalstartDate.Date <= EndDate) ||
                                            (originalEndDate > StartDate && originalEndDate < EndDate))
                                        {
                                            AddRepeatedEvent = false;
                                            if (eventObj.IsAllDay && originalEndDate.Date == StartDate && originalEndDate.Date <= EndDate)
                                            {
                                                AddRepeatedEvent = true;
                                            }
                                        }
                                    }
                                }

                                break;
                            case EventObject.Repetition.MONTHLY:

                                if (originalstartDate <= StartDate && originalEndDate >= EndDate.AddMinutes(1))
                                {
                                    AddRepeatedEvent = false;
                                }
                                else
                                {
                                    int intDays = -1;
                                    // Steps back by the length measured from Date_From to the
                                    // parsed original end, as GEtEventByCount does.
                                    repeatStart = StartDate.AddDays(intDays * originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);
                                    TimeSpan tsRange = StartDate.Subtract(originalstartDate);
                                    TimeSpan tsDifference = originalEndDate.Date.Subtract(originalstartDate.Date);

                                    // Absolute month distance to the stored end month, including
                                    // the year change.
                                    intOffset = Math.Abs(repeatStart.Month - eventObj.Date_To.Month + 12 * (repeatStart.Year - eventObj.Date_To.Year));

                                    if ((eventObj.Date_To).Month > (eventObj.Date_From).Month && eventObj.IsAllDay)
                                    {
                                        if ((eventObj.Date_To.Date).Subtract(eventObj.Date_From.Date).Days == 1)
                                        {
                                            intOffset = Math.Abs(eventObj.Date_From.Month - StartDate.Month + 12 * (eventObj.Date_From.Year - StartDate.Year));
                                        }
                                    }

                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);

                                    if (repeatStart.Date < StartDate.Date)
                                    {
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                        repeatStart = repeatStart.AddDays(tsDifference.Days);

                                        if (repeatStart.Date < StartDate.Date)
                                        {
                                            intOffset++;
                                        }
                                    }

                                    if ((eventObj.Date_To).Month > (eventObj.Date_From).Month)
                                    {
                                        if (eventObj.Date_To.ToString("HHmm") == "0000")
                                        {
                                            if (eventObj.Date_From.ToString("HHmm") != "0000")
                                            {
                                                intOffset = Math.Abs(eventObj.Date_From.Month - StartDate.Month + 12 * (eventObj.Date_From.Year - StartDate.Year)) - 1;
                                            }
                                        }
                                    }

                                    if (intOffset <= 0)
                                    {
                                        intOffset = 1;
                                    }

                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);

                                    if ((repeatStart.Month == repeatEnd.Month) && (eventObj.IsAllDay == false) && (eventObj.Date_To.ToString("HHmm") == "0000") && (originalstartDate != originalEndDate))
                                    {
                                        intOffset = Math.Abs(StartDate.Month - eventObj.Date_From.Month + 12 * (StartDate.Year - eventObj.Date_From.Year));
                                        if (intOffset <= 0)
                                        {
                                            intOffset = 1;
                                        }
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(eventObj.Date_From, intOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);
                                    }

                                    if ((originalEndDate.ToString("HHmm") == "0000") && (eventObj.IsAllDay == false))
                                    {
                                        repeatEnd = repeatEnd.Date;
                                    }
                                    else
                                    {
                                        repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());
                                    }

                                    // Moves on one month from originalstartDate when the candidate
                                    // ends by StartDate's midnight.
                                    if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                    {
                                        intOffset++;
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(originalstartDate, intOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                    }

                                    if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                    {
                                        AddRepeatedEvent = true;
                                    }

                                    if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                    {
                                        AddRepeatedEvent = true;
                                    }

                                    // Past occurrences are dropped unless all-day with an end
                                    // equal to a midnight StartDate.
                                    if (repeatEnd <= StartDate.Date && originalstartDate != originalEndDate)
                                    {
                                        AddRepeatedEvent = false;
                                        if (eventObj.IsAllDay && repeatEnd.Date == StartDate)
                                        {
                                            AddRepeatedEvent = true;
                                        }
                                    }

                                    xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                    xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;
                                }

                                break;

                            case EventObject.Repetition.YEARLY:
                                if (eventObj.Date_From <= StartDate && eventObj.Date_To >= EndDate.AddMinutes(1))
                                {
                                    AddRepeatedEvent = false;
                                }
                                else
                                {
                                    int intDays = -1;
                                    repeatStart = StartDate.AddDays(intDays * originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);

                                    // Year difference, with a minimum of 1 below.
                                    intOffset = repeatStart.Year - eventObj.Date_From.Year;

                                    TimeSpan tsDifference = originalEndDate.Date.Subtract(originalstartDate.Date);

                                    if (intOffset <= 0)
                                    {
                                        intOffset = 1;
                                    }

                                    repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(eventObj.Date_From, intOffset);
                                    repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, eventObj.Date_To.Date.Subtract(eventObj.Date_From.Date).Days);

                                    // Next year when the candidate lies wholly before StartDate's
                                    // midnight.
                                    if (DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(originalstartDate, intOffset).Date < StartDate.Date && repeatEnd <= StartDate.Date)
                                    {
                                        intOffset++;

                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(originalstartDate, intOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);
                                    }

                                    if ((originalEndDate.ToString("HHmm") == "0000") && (eventObj.IsAllDay == false))
                                    {
                                        repeatEnd = repeatEnd.Date;
                                    }
                                    else
                                    {
                                        repeatEnd = Convert.ToDateTime(repeatEnd.ToShortDateString() + " " + originalEndDate.ToShortTimeString());
                                    }

                                    xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                    xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                    if ((repeatStart.Date <= EndDate.Date && repeatStart.Date >= StartDate.Date) || (repeatEnd.Date <= EndDate.Date && repeatEnd.Date >= StartDate.Date))
                                    {
                                        AddRepeatedEvent = true;
                                    }

                                    if (repeatStart.Date <= StartDate.Date && repeatEnd.Date >= EndDate.Date)
                                    {
                                        AddRepeatedEvent = true;
                                    }

                                    // Dropped only on an exact end at StartDate's midnight.
                                    if (repeatEnd == StartDate.Date && originalstartDate != originalEndDate)
                                    {
                                        AddRepeatedEvent = false;
                                    }
                                }

                                break;
                        }

                        //// Switch case ends.
                        if (AddRepeatedEvent)
                        {
                            DateTime currentStartDate = StartDate;
                            int tempOffset = intOffset;
                            // Expansion loop as in GetEventsXML. Because all events are walked, a
                            // daily event starting after EndDate gets a first candidate beyond
                            // EndDate, and this condition adds no copy of it.
                            while (repeatStart.Date <= EndDate.Date)
                            {
                                string strDataRootEndTag = "</DataRoot>";
                                XmlElement objXMLElement = (XmlElement)xdocRepeatList.Item(count);
                                // Each copy is inserted before the closing root tag by string
                                // replacement, as in GetEventsXML.
                                result.InnerXml = result.InnerXml.Replace(strDataRootEndTag, objXMLElement.OuterXml + strDataRootEndTag);

                                eventObj = this.objFormatConversion.FetchEventFromNode(xdocRepeatList.Item(count));
                                tempOffset = tempOffset + 1;
                                switch (eventObj.Repeat)
                                {
                                    case EventObject.Repetition.DAILY:
                                        // Daily step from the original start, keeping the length
                                        // in days.
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(originalstartDate, tempOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);

                                        xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                        xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                        //// For a range longer than a week, add only one copy: step past the end date.
                                        if ((EndDate.Subtract(StartDate).Days) > 8)
                                        {
                                            try
                                            {
                                                if (EndDate < DateTime.MaxValue)
                                                {
                                                    repeatStart = EndDate.AddDays(1);
                                                }
                                                else
                                                {
                                                    repeatStart = EndDate;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }

                                        break;
                                    case EventObject.Repetition.WEEKLY:
                                        // Weekly step from the original start, keeping the length
                                        // in days.
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddWeeks(originalstartDate, tempOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(originalstartDate.Date).Days);//for auotmatically calulating nearest week onfor an recurring event

                                        xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                        xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                        currentStartDate = currentStartDate.AddDays(7);

                                        // Ranges wider than 8 days keep only the first weekly
                                        // copy.
                                        if ((EndDate.Subtract(StartDate).Days) > 8)
                                        {
                                            if (EndDate < DateTime.MaxValue)
                                            {
                                                repeatStart = EndDate.AddDays(1);
                                            }
                                            else
                                            {
                                                repeatStart = EndDate;
                                            }
                                        }

                                        break;
                                    case EventObject.Repetition.MONTHLY:

                                        // Monthly step; every month up to EndDate's date gets a
                                        // copy.
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddMonths(originalstartDate, tempOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);

                                        xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                        xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                        currentStartDate = currentStartDate.AddMonths(1);

                                        break;
                                    case EventObject.Repetition.YEARLY:
                                        // Yearly step; AddYears clamps 29 February in non-leap
                                        // years.
                                        repeatStart = DateTimeFormatInfo.CurrentInfo.Calendar.AddYears(originalstartDate, tempOffset);
                                        repeatEnd = DateTimeFormatInfo.CurrentInfo.Calendar.AddDays(repeatStart, originalEndDate.Date.Subtract(eventObj.Date_From.Date).Days);

                                        xmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText = repeatStart.ToString("yyyy-MM-dd") + " " + eventObj.Time_From;
                                        xmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText = repeatEnd.ToString("yyyy-MM-dd") + " " + eventObj.Time_To;

                                        currentStartDate = currentStartDate.AddYears(1);
                                        break;
                                }
                            }
                        }
                    }

                    //// Could not deserialize this fnction to anything else because of result.selectnode code
                    return result;
                }

                // Reached only when the events file couldn't be loaded.
                return null;
            }
            catch (Exception exp)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(exp);
                // Null on any failure, the same result as a missing file.
                return null;
            }
        }
    }
}
