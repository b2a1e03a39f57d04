/*
 * Synchronizes the application's own event store with a Google account through the GData calendar
 * client, and also supplies a small adapter that turns an XPathNodeIterator into XmlNode objects.
 * GoogleCalendarSynch drives the flow: it authenticates, then finds or creates the calendar titled
 * with the application name, then pulls Google changes with FetchGoogleEvents, then pushes local
 * changes as batch feeds built by FetchApplicationEvents. The order is required. Authenticate
 * fills feedOwnedCalendars, which the calendar lookups read. FetchGoogleEvents fills lstNewEvents,
 * lstUpdatedEvents and lstEventsFetchFromGoogle, which FetchApplicationEvents then uses to choose
 * between insert, update and delete. Other state is shared through the CommonDataFunctions and
 * AppInteraction singletons (the authenticated service, the calendar id and URI) and the static
 * Common.isFirstSync flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Google.GData.Calendar;
using Google.GData.Client;
using Google.GData.Extensions;
using BelreRio.Objects;
using BelreRio.CommonControls;
using BelreRio.DAL.Common;
using LorvoVan.Common;
using System.Globalization;
namespace BelreRio.DAL.Calendar
{
    /// <summary>
    /// Exposes the XmlNode behind each position of an XPath iterator. ToArray and GetEnumerator
    /// both wrap the same iterator instance, so they share one position. After one full pass, a
    /// second pass yields nothing, because the iterator is already at its end.
    /// </summary>
    public class XmlNodesEnumerable : IEnumerable
    {
        /// <summary>
        /// Held by reference and never cloned, so every enumerator made from this object advances
        /// this same iterator.
        /// </summary>
        private XPathNodeIterator _iterator;

        public XmlNodesEnumerable(XPathNodeIterator iterator)
        {
            this._iterator = iterator;
        }

        /// <summary>
        /// Walks the iterator to its end and copies each node into an array. An empty iterator
        /// gives an empty array. A node that is not backed by an XmlNode makes Current throw
        /// ArgumentException, and that exception propagates out of this method.
        /// </summary>
        public XmlNode[] ToArray()
        {
            //this simple but inefficient solution 
            //will guarantee foolproofness until the end of time

            ArrayList arraylist = new ArrayList();

            IEnumerator enumerator = new XmlNodesEnumerator(_iterator);

            while (enumerator.MoveNext())
            {
                arraylist.Add(enumerator.Current);
            }

            // The typed ArrayList.ToArray overload builds a real XmlNode[] rather than object[],
            // so the cast succeeds. Every element is an XmlNode because Current only returns
            // GetNode() results.
            return (XmlNode[])arraylist.ToArray(typeof(XmlNode));
        }

        #region IEnumerable Members

        /// <summary>
        /// Explicit implementation, so foreach works through the interface; calling it on a class
        /// reference needs a cast to IEnumerable.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new XmlNodesEnumerator(_iterator);
        }

        #endregion

        // enumerator:
        private class XmlNodesEnumerator : IEnumerator
        {
            /// <summary>
            /// The enumerator keeps no position of its own; all state lives in this shared
            /// iterator.
            /// </summary>
            private XPathNodeIterator _iterator;

            public XmlNodesEnumerator(XPathNodeIterator iterator)
            {
                this._iterator = iterator;
            }

            #region IEnumerator Members

            /// <summary>
            /// Reset always throws, so rewinding means building a new XmlNodesEnumerable over a
            /// fresh iterator.
            /// </summary>
            void IEnumerator.Reset()
            {
                throw new NotSupportedException("Can't reset this enumerator.");
            }

            /// <summary>
            /// Navigators created over an XmlDocument implement IHasXmlNode; navigators over an
            /// XPathDocument do not, and reading Current on them throws.
            /// </summary>
            object IEnumerator.Current
            {
                get
                {
                    IHasXmlNode hasXmlNode = _iterator.Current as IHasXmlNode;

                    if (hasXmlNode == null)
                    {
                        throw new ArgumentException("Can only traverse XmlNode iterators.");
                    }

                    return hasXmlNode.GetNode();
                }
            }

            /// <summary>
            /// Forwards directly, so this returns false once the shared iterator is exhausted,
            /// including when another enumerator already consumed it.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                return _iterator.MoveNext();
            }

            #endregion
        }
    }

    /// <summary>
    /// Carries the state of one Google sync. The public feeds and lists are produced by one method
    /// and read by the next, so the instance should only be used in the order GoogleCalendarSynch
    /// calls its methods.
    /// </summary>
    public class GCalInteraction
    {

        /// <summary>
        /// All three are process-wide singletons, so credentials, calendar id and URI set here are
        /// visible to every other user of them.
        /// </summary>
        FormatConversion objFormatConversion = FormatConversion.Instance;
        CommonDataFunctions objCommonDataFunction = CommonDataFunctions.Instance;
        AppInteraction objAppInteraction = AppInteraction.Instance;

        /// <summary>
        /// Stays null until Authenticate succeeds. DoesCalendarExist and IsCalendarChanged
        /// enumerate it and fail (logged) if it is still null.
        /// </summary>
        CalendarFeed feedOwnedCalendars = null;

        /// <summary>
        /// Batch feeds built by FetchApplicationEvents and posted by GoogleCalendarSynch. When
        /// there is nothing to send, an existing feed is emptied rather than set to null.
        /// </summary>
        public AtomFeed atomInsertedEntries;
        public AtomFeed atomUpdatedEntries;
        public AtomFeed atomDeletedEntries;

        /// <summary>
        /// Set to the fetched feed's Updated time during the pull, then overwritten with the sync
        /// start time after a successful push.
        /// </summary>
        public DateTime LastSyncDate;

        /// <summary>
        /// Replaced, not appended to, at the end of FetchGoogleEvents with the Google-side changes
        /// converted to EventObjects. FetchApplicationEvents matches local events against the first
        /// two lists.
        /// </summary>
        public List<EventObject> lstNewEvents = new List<EventObject>();
        public List<EventObject> lstUpdatedEvents = new List<EventObject>();
        public List<EventObject> lstDeletedEvents = new List<EventObject>();

        /// <summary>
        /// Instance field, so entries found as new by earlier FetchGoogleEvents calls on the same
        /// object stay in it.
        /// </summary>
        List<AtomEntry> lstNewlyInsertedEvents = new List<AtomEntry>();

        /// <summary>
        /// Every entry returned by the Google query, including deleted and skipped ones.
        /// FetchApplicationEvents searches it to find the Google copies of locally deleted events.
        /// </summary>
        List<EventEntry> lstEventsFetchFromGoogle = new List<EventEntry>();

        public GCalInteraction()
        {

        }

        #region GoogleCalenderMethods - Private

        /// <summary>
        /// Function to Authenticate User with Google Server
        /// </summary>
        /// <returns></returns>
        public bool Authenticate(string Username, string Password)
        {
            try
            {
                // Setting the credentials alone does not contact the server; the feed query below
                // does, so bad credentials surface as an exception that is logged and turned into
                // false.
                objCommonDataFunction.calservToken.setUserCredentials(Username, Password);
                CalendarQuery query = new CalendarQuery();
                query.Uri = new Uri(CommonDataFunctions.strGCalGetCalFeedUri);
                // Kept for DoesCalendarExist and IsCalendarChanged, which search it by title.
                feedOwnedCalendars = objCommonDataFunction.calservToken.Query(query);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Creates a calendar titled and summarized with the application name in the machine's time
        /// zone, stores its id and URI in CommonDataFunctions, and marks the next sync as a first
        /// sync. It returns false on any exception.
        /// </summary>
        public bool CreateCalendar()
        {
            try
            {
                //// Create new calendar and set its Title = App name
                CalendarEntry entry = new CalendarEntry();
                entry.Title.Text = CommonDataFunctions.strAppName;
                entry.Summary.Text = CommonDataFunctions.strAppName;

                // Drops cached zone data so a time zone changed while the process runs is seen.
                TimeZoneInfo.ClearCachedData();
                // BaseUtcOffset ignores daylight saving. TimeSpan.ToString never emits "+", so
                // positive offsets get one added. For example, 5:30 becomes "05:30:00", then
                // "+05:30:00", then "+053000", while -8 hours becomes "-08:00:00", then "-080000".
                TimeSpan offSet = TimeZoneInfo.Local.BaseUtcOffset;
                string tzNew = string.Empty;
                if ((!offSet.ToString().StartsWith("-")) && (!offSet.ToString().StartsWith("+")))
                    tzNew = "+" + offSet.ToString();
                else
                    tzNew = offSet.ToString();
                tzNew = tzNew.Replace(":", "");
                string strTimeZone = string.Empty;
                // Looks the zone up by its Windows standard name first; the offset string is tried
                // only when that finds nothing.
                strTimeZone = objCommonDataFunction.LoadTimeZoneName(TimeZoneInfo.Local.StandardName, CommonDataFunctions.TimeZoneType.Local);

                if (string.IsNullOrEmpty(strTimeZone))
                {
                    strTimeZone = objCommonDataFunction.LoadTimeZoneName(tzNew, CommonDataFunctions.TimeZoneType.LocalOffset);
                }

                if (!string.IsNullOrEmpty(strTimeZone))
                {
                    entry.TimeZone = strTimeZone;
                    // Uses the text after the first slash as the location. "America/Los_Angeles"
                    // gives "Los_Angeles", and "America/Argentina/Buenos_Aires" gives
                    // "Argentina/Buenos_Aires". A name without a slash is used whole.
                    string strLocation = strTimeZone.Contains("/") ? strTimeZone.Substring(strTimeZone.IndexOf("/") + 1) : strTimeZone;
                    entry.Location = new Google.GData.Extensions.Where("", "", strLocation);
                }
                else
                {
                    // Fixed zone and location used when neither lookup yields a name.
                    entry.TimeZone = "America/Los_Angeles";
                    entry.Location = new Google.GData.Extensions.Where("", "", "Oakland");
                }

                entry.Hidden = false;
                // Display colour of the new calendar in the Google UI.
                entry.Color = "#2952A3";
                entry.Selected = true;

                Uri postUri = new Uri(CommonDataFunctions.strGCalGetCalFeedUri);
                // Send the request and receive the response:
                CalendarEntry createdCal = objCommonDataFunction.calservToken.Insert(postUri, entry);
                // The calendar id is the last path segment of the created entry's id URI; the full
                // URI is kept separately below.
                CommonDataFunctions.strAppCalId = createdCal.Id.AbsoluteUri.ToString().Substring(createdCal.Id.AbsoluteUri.ToString().LastIndexOf('/') + 1);
                CommonDataFunctions.strAppCalUri = createdCal.Id.AbsoluteUri.ToString();
                // Records now as the last sync. isFirstSync makes GoogleCalendarSynch pass
                // DateTime.MinValue as the start date, which selects a full sync in both fetch
                // methods.
                objCommonDataFunction.UpdateLastSyncDate(DateTime.Now, "Google");
                BelreRio.CommonControls.Common.isFirstSync = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function to verify whether calendar speciifc to the application exists
        /// </summary>
        /// <returns></returns>
        public bool DoesCalendarExist()
        {
            try
            {
                // Only exact, case-sensitive title matches count, and the first match wins. Its id
                // and URI are stored the same way CreateCalendar stores them, so later code need
                // not know which path supplied them.
                foreach (CalendarEntry calendar in feedOwnedCalendars.Entries)
                {
                    if (calendar.Title.Text == CommonDataFunctions.strAppName)
                    {
                        CommonDataFunctions.strAppCalId = calendar.Id.AbsoluteUri.ToString().Substring(calendar.Id.AbsoluteUri.ToString().LastIndexOf('/') + 1);
                        CommonDataFunctions.strAppCalUri = calendar.Id.AbsoluteUri.ToString();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }

            return false;
        }

        #endregion


        public void IsCalendarChanged()
        {

            try
            {
                // Deletes the first owned calendar titled with the application name and sets
                // isFirstSync so the next run is a full sync. Failures are only logged; the caller
                // gets no result.
                foreach (CalendarEntry calendar in feedOwnedCalendars.Entries)
                {
                    if (calendar.Title.Text == CommonDataFunctions.strAppName)
                    {
                        objCommonDataFunction.calservToken.Delete(new Uri(calendar.Id.AbsoluteUri));
                        BelreRio.CommonControls.Common.isFirstSync = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Function to Fetch Events created in the application within the Date range selected.
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <returns></returns>
        public void FetchApplicationEvents(DateTime DateFrom, DateTime DateTo)
        {
            List<EventObject> lstAppEvents = new List<EventObject>();
            List<EventObject> lstAppNewEvents = new List<EventObject>();
            List<EventObject> lstAppUpdatedEvents = new List<EventObject>();
            List<EventEntry> lstNewFetchedEvents = new List<EventEntry>();
            List<EventEntry> lstUpdatedFetchedEvents = new List<EventEntry>();
            List<EventEntry> lstDeletedFetchedEvents = new List<EventEntry>();

            List<string> lstAppGoogleIds = new List<string>();

            // A full sync means both dates are MinValue. GoogleCalendarSynch always passes
            // MinValue as DateTo, so this happens only when its dateFrom is MinValue, that is, on
            // a first sync.
            bool isFullSync = false;
            ExceptionLogger.AppendToLog("Entered FetchApplicationEvents()");
            try
            {
                // Local ids marked deleted, read with an empty argument rather than "Google". The
                // incremental branch may add to this list before it is matched against Google
                // entries below.
                List<string> lstDeletedEventIDs = objAppInteraction.GetDeletedEventIDs(string.Empty);

                if ((DateFrom == DateTime.MinValue) && (DateTo == DateTime.MinValue))
                {
                    lstAppEvents = objAppInteraction.GetAppFilteredEventsOnRange(string.Empty);
                    isFullSync = true;
                }
                else
                {
                    lstAppEvents = objAppInteraction.GetAppFilteredEventsOnRange("Google");
                }
                ExceptionLogger.AppendToLog("Fetched list of events");
                // Full sync: an app event counts as an update if it matches an event just pulled
                // from Google, either in lstNewEvents by Id or GoogleId, or in lstUpdatedEvents by
                // Id. Otherwise it is inserted. For example, an event whose Id appears in
                // lstUpdatedEvents goes to the update list; one with no match anywhere goes to the
                // insert list.
                if (isFullSync)
                {
                    int counter;
                    bool isNewEvent;
                    foreach (EventObject eventObj in lstAppEvents)
                    {
                        isNewEvent = false;
                        if (lstNewEvents != null && lstNewEvents.Count > 0)
                        {
                            for (counter = 0; counter < lstNewEvents.Count; counter++)
                            {
                                if ((lstNewEvents[counter].Id == eventObj.Id) || (lstNewEvents[counter].GoogleId == eventObj.GoogleId))
                                {
                                    isNewEvent = true;
                                    break;
                                }
                            }
                        }

                        int index;
                        if ((isNewEvent == false) && (lstUpdatedEvents != null && lstUpdatedEvents.Count > 0))
                        {
                            for (index = 0; index < lstUpdatedEvents.Count; index++)
                            {
                                if ((lstUpdatedEvents[index].Id == eventObj.Id))
                                {
                                    isNewEvent = true;
                                    break;
                                }
                            }
                        }
                        if (isNewEvent == false)
                        {
                            // Contains keeps an event from being queued twice.
                            if (lstAppNewEvents.Contains(eventObj) == false)
                                lstAppNewEvents.Add(eventObj);
                        }
                        else
                        {
                            if (lstAppUpdatedEvents.Contains(eventObj) == false)
                                lstAppUpdatedEvents.Add(eventObj);
                        }
                    }
                }
                else
                {
                    // Incremental sync looks only at events flagged SyncToGCalNeeded. A GoogleId
                    // of "none" (any case) means the event has never been posted, so it is
                    // inserted.
                    foreach (EventObject eventObject in lstAppEvents)
                    {
                        if (eventObject.SyncToGCalNeeded == true)
                        {
                            if (eventObject.GoogleId.ToLowerInvariant() == "none")
                            {
                                if (lstAppNewEvents.Contains(eventObject) == false)
                                    lstAppNewEvents.Add(eventObject);
                            }
                            else if (eventObject.GoogleId.ToLowerInvariant() != "none")
                            {
                                // SyncToGCalNeeded is already true inside this branch, so the
                                // choice here rests on IsRecurecneChangedtoNone alone: false sends
                                // the event as an update.
                                if ((eventObject.SyncToGCalNeeded == true || eventObject.Updated > DateFrom) && eventObject.IsRecurecneChangedtoNone == false)
                                {
                                    if (lstAppUpdatedEvents.Contains(eventObject) == false)
                                        lstAppUpdatedEvents.Add(eventObject);
                                }
                                else if (eventObject.IsRecurecneChangedtoNone == true)
                                {
                                    // An event whose recurrence was changed to none is posted as a
                                    // new event. Its Id is also queued below so the existing
                                    // Google copy is deleted.
                                    if (lstAppNewEvents.Contains(eventObject) == false)
                                        lstAppNewEvents.Add(eventObject);
                                    if (!lstDeletedEventIDs.Contains(eventObject.Id))
                                        lstDeletedEventIDs.Add(eventObject.Id);
                                }
                            }
                        }
                    }
                }
                EventQuery myQuery;
                bool isDeletedEventMismatch;
                EventEntry eachEvent;
                string eventId;

                int i, j;
                object aTypedObject;
                ExtendedProperty ep;
                isDeletedEventMismatch = true;
                // For each deleted id that is non-empty and not "none", searches the fetched
                // Google entries for one whose EventId or X-HP-EventId extended property equals
                // it. A match is queued for the delete batch. An id with no match, including every
                // id when nothing was fetched, is collected in lstAppGoogleIds.
                foreach (string str in lstDeletedEventIDs)
                {
                    isDeletedEventMismatch = true;
                    if (string.IsNullOrEmpty(str) == false && str.ToLowerInvariant() != "none" && lstEventsFetchFromGoogle.Count > 0)
                    {
                        // lstEventsFetchFromGoogle in the DEFAULT gmail calendar
                        for (i = 0; i < lstEventsFetchFromGoogle.Count; i++)
                        {
                            eachEvent = lstEventsFetchFromGoogle[i];
                            eventId = string.Empty;
                            for (j = 0; j < eachEvent.ExtensionElements.Count; j++)
                            {
                                aTypedObject = eachEvent.ExtensionElements[j];
                                // The type check compares full type names, so only exact
                                // ExtendedProperty instances are read. The first property with
                                // either name wins. With none, eventId stays empty and cannot
                                // equal the non-empty id.
                                if (aTypedObject.GetType().ToString() == "Google.GData.Extensions.ExtendedProperty")
                                {
                                    ep = (aTypedObject as ExtendedProperty);
                                    if (ep.Name == "EventId" || ep.Name == "X-HP-EventId")
                                    {
                                        eventId = ep.Value;
                                        break;
                                    }
                                }
                            }

                            if (eventId.CompareTo(str) == 0)
                            {
                                myQuery = new EventQuery();
                                // Re-reads the entry through its edit URI so the delete batch gets
                                // the server's current copy.
                                myQuery.Uri = new Uri(lstEventsFetchFromGoogle[i].EditUri.ToString());

                                // Added before the query so the cached entry is still queued if
                                // the query throws. A successful query replaces it with the first
                                // entry of the response.
                                lstDeletedFetchedEvents.Add(eachEvent);
                                try
                                {
                                    EventFeed gcalEvent = objCommonDataFunction.calservToken.Query(myQuery);
                                    if (gcalEvent != null)
                                    {
                                        lstDeletedFetchedEvents[lstDeletedFetchedEvents.Count - 1] = gcalEvent.Entries[0] as EventEntry;
                                    }
                                }
                                catch
                                {
                                    // A failed re-read also records the id here, although the
                                    // cached entry is still deleted.
                                    lstAppGoogleIds.Add(str);
                                }
                                isDeletedEventMismatch = false;
                                break;
                            }
                        }
                    }
                    if (isDeletedEventMismatch == true)
                    {
                        lstAppGoogleIds.Add(str);
                    }

                }
                if (lstAppNewEvents != null && lstAppNewEvents.Count > 0)
                {
                    lstNewFetchedEvents = objFormatConversion.ConvertToEventEntryList(lstAppNewEvents, "Insert");
                    ExceptionLogger.AppendToLog("New Events to be posted" + lstNewFetchedEvents.Count.ToString());
                }
                if (lstAppUpdatedEvents != null && lstAppUpdatedEvents.Count > 0)
                {
                    lstUpdatedFetchedEvents = objFormatConversion.ConvertToEventEntryList(lstAppUpdatedEvents, "Update");
                    ExceptionLogger.AppendToLog("Updated Events to be posted" + lstUpdatedFetchedEvents.Count.ToString());
                }

                // lstAppGoogleIds is used only here. When the account settings changed, its ids
                // are removed from the deleted-events store for "Google". For example, a deleted
                // id "42" with no matching Google entry ends up in
                // DeleteEventsFromDeletedEventsXML.
                if (BelreRio.CommonControls.Common.HasAccountSettingsChanged == true)
                {
                    DeleteEventsFromDeletedEventsXML(lstAppGoogleIds);
                }

                // Emptying an old feed instead of leaving it means GoogleCalendarSynch skips a
                // batch with nothing new, because it ignores feeds with no entries.
                if (lstNewFetchedEvents != null && lstNewFetchedEvents.Count > 0)
                {
                    atomInsertedEntries = objFormatConversion.CreateFeedBatch(lstNewFetchedEvents, "Insert");
                }
                else if (atomInsertedEntries != null && atomInsertedEntries.Entries.Count > 0)
                {
                    atomInsertedEntries.Entries.Clear();
                }

                // Events pulled from Google as new, which FetchGoogleEvents gave a fresh
                // X-HP-EventId, are each converted again with "Update" and sent in the update
                // batch alongside local updates.
                if (lstUpdatedFetchedEvents != null)
                {
                    int newEventCounter;
                    if (lstNewEvents != null && lstNewEvents.Count > 0)
                    {
                        for (newEventCounter = 0; newEventCounter < lstNewEvents.Count; newEventCounter++)
                        {
                            lstUpdatedFetchedEvents.Add(objFormatConversion.ConvertToEventEntery(lstNewEvents[newEventCounter], "Update"));
                        }
                    }
                    if (lstUpdatedFetchedEvents.Count > 0)
                    {
                        atomUpdatedEntries = objFormatConversion.CreateFeedBatch(lstUpdatedFetchedEvents, "Update");
                    }
                }
                else if (atomUpdatedEntries != null && atomUpdatedEntries.Entries.Count > 0)
                {
                    atomUpdatedEntries.Entries.Clear();
                }
                // Holds the Google entries matched to locally deleted ids in the loop above.
                if (lstDeletedFetchedEvents != null && lstDeletedFetchedEvents.Count > 0)
                {
                    atomDeletedEntries = objFormatConversion.CreateFeedBatch(lstDeletedFetchedEvents, "Delete");
                }
                else if (atomDeletedEntries != null && atomDeletedEntries.Entries.Count > 0)
                {
                    atomDeletedEntries.Entries.Clear();
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // Rethrown so GoogleCalendarSynch's catch ends the sync before any batch is
                // posted.
                throw;
            }
        }

        /// <summary>
        /// Builds a one-entry batch feed for the given operation. Callers must handle null, which
        /// is returned when the conversion throws.
        /// </summary>
        public AtomFeed CreateFeedBatch(EventEntry eventEntry, string Operation)
        {
            try
            {
                return objFormatConversion.CreateFeedBatch(eventEntry, Operation);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Function to Fetch Events from Google Calendar within the Date range selected.
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <returns></returns>
        public void FetchGoogleEvents(DateTime DateFrom, DateTime DateTo)
        {

            try
            {
                // Queries the account's default calendar feed, not the application calendar URI
                // stored in strAppCalUri.
                string getRequestString = @"https://www.google.com/calendar/feeds/default/private/full";
                EventQuery query = new EventQuery();
                EventFeed calFeed;
                // Which updated-min and updated-max filters are added depends on which dates are
                // MinValue. Dates are written as yyyy-MM-dd, so the time of day is dropped and the
                // filter works on whole days.
                if ((DateFrom.CompareTo(DateTime.MinValue) != 0) && (DateTo.CompareTo(DateTime.MinValue) == 0))
                {
                    getRequestString = getRequestString + "?updated-min=" + DateFrom.ToString("yyyy-MM-dd");
                    query.Uri = new Uri(getRequestString);
                    calFeed = objCommonDataFunction.calservToken.Query(query);
                }
                else if ((DateFrom.CompareTo(DateTime.MinValue) == 0) && (DateTo.CompareTo(DateTime.MinValue) != 0))
                {
                    getRequestString = getRequestString + "?updated-max=" + DateTo.ToString("yyyy-MM-dd");
                    query.Uri = new Uri(getRequestString);
                    calFeed = objCommonDataFunction.calservToken.Query(query);
                }
                else if ((DateFrom.CompareTo(DateTime.MinValue) == 0) && (DateTo.CompareTo(DateTime.MinValue) == 0))
                {
                    // Neither date given, as on a first sync, means only events updated in the
                    // last two years are fetched.
                    getRequestString = getRequestString + "?updated-min=" + DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd");
                    query.Uri = new Uri(getRequestString);
                    calFeed = objCommonDataFunction.calservToken.Query(query);
                }
                else if ((DateFrom.CompareTo(DateTime.MinValue) != 0) && (DateTo.CompareTo(DateTime.MinValue) != 0))
                {
                    getRequestString = getRequestString + "?updated-min=" + DateFrom.ToString("yyyy-MM-dd") + "&updated-max=" + DateTo.ToString("yyyy-MM-dd");
                    query.Uri = new Uri(getRequestString);
                    calFeed = objCommonDataFunction.calservToken.Query(query);
                }
                else
                {
                    return;
                }
                List<AtomEntry> lstGoogleUpdatedEvents = new List<AtomEntry>();
                List<AtomEntry> lstGoogleDeletedEvents = new List<AtomEntry>();

                // Fetch deleted events
                List<string> lstDeletedEventIDs = objAppInteraction.GetDeletedEventIDs("Google");
                List<string> lstDeleteEventsNotFoundInGoogleIDs = objAppInteraction.GetDeletedEventIDs(string.Empty);
                // Local Google ids and local event ids decide below whether an entry is already
                // known locally, which makes it an update rather than a new event.
                List<string> GoogleIds = objAppInteraction.GetGoogleIdsFromEventsXml();
                List<string> appIds = objAppInteraction.GetEventIdsFromEventsXml();
                int eventsCount = calFeed.Entries.Count;

                if (calFeed != null)
                {
                    // Records the feed's server-side update time; GoogleCalendarSynch later
                    // replaces it with the sync start time.
                    LastSyncDate = calFeed.Updated;
                }
                Object aTypedObject;
                string strEventId;
                for (int counter = 0; counter < eventsCount; counter++)
                {
                    EventEntry events = calFeed.Entries[counter] as EventEntry;
                    // Recorded before any filtering, so FetchApplicationEvents can match deleted
                    // local events even to entries skipped here.
                    lstEventsFetchFromGoogle.Add(events);
                    strEventId = string.Empty;
                    ExtendedProperty ep;
                    int extPropElem;

                    // Finds the local event id that was stored on the Google entry as an extended
                    // property. The first property named EventId or X-HP-EventId wins, and the id
                    // stays empty if there is none.
                    for (extPropElem = 0; extPropElem < events.ExtensionElements.Count; extPropElem++)
                    {
                        aTypedObject = events.ExtensionElements[extPropElem];
                        if (aTypedObject.GetType().ToString() == "Google.GData.Extensions.ExtendedProperty")
                        {
                            ep = (aTypedObject as ExtendedProperty);
                            if (ep.Name == "EventId" || ep.Name == "X-HP-EventId")
                            {
                                strEventId = ep.Value;
                                break;
                            }
                        }
                    }
                    // Entries whose edit URI is in the Google deleted list are ignored entirely.
                    // So are entries carrying a local id that was deleted locally, so they are not
                    // pulled back into the store.
                    if (!lstDeletedEventIDs.Contains(events.EditUri.ToString()))
                    {
                        if (lstDeleteEventsNotFoundInGoogleIDs != null && strEventId.Length > 0 && lstDeleteEventsNotFoundInGoogleIDs.Contains(strEventId))
                        {
                            continue;
                        }
                        // Entries with the deleted status go to the delete list unless IsDirty()
                        // reports them modified. Either way they are not considered for insert or
                        // update.
                        if (events.Status.Value == CommonDataFunctions.strDeletedEventStatus)
                        {
                            if (!events.IsDirty())
                            {
                                lstGoogleDeletedEvents.Add(events);
                            }
                            continue;
                        }
                        // This test and the one below lead into identical bodies, so every
                        // remaining entry is classified the same way whatever its Published and
                        // Updated times.
                        if (events.Published != events.Updated)
                        {
                            bool isUpdate = false;
                            // && binds tighter than ||, so this reads as: GoogleIds contains the
                            // entry's EventId, or appIds is non-null, the local id is non-empty
                            // and appIds contains it. The null check on GoogleIds guards only the
                            // first part. For example, an entry with an unknown EventId but local
                            // id "E5" present in appIds counts as an update.
                            if (GoogleIds != null && GoogleIds.Contains(events.EventId) || appIds != null && strEventId.Length > 0 && appIds.Contains(strEventId))
                            {
                                isUpdate = true;
                            }
                            if (!isUpdate)
                            {
                                // A Google entry unknown locally gets a freshly generated
                                // X-HP-EventId added to the entry object itself, so the converted
                                // EventObject and the later update batch both carry the same id.
                                ExtendedProperty newEp = new ExtendedProperty();
                                newEp.Name = "X-HP-EventId";
                                newEp.Value = objCommonDataFunction.GetNewEventId();
                                events.ExtensionElements.Add(newEp);
                                if (!lstNewlyInsertedEvents.Contains(events))
                                {
                                    lstNewlyInsertedEvents.Add(events);
                                }
                            }
                            else
                            {
                                if (!lstGoogleUpdatedEvents.Contains(events))
                                {
                                    lstGoogleUpdatedEvents.Add(events);
                                } 
                            }
                            continue;
                        }
                        if (events.Published == events.Updated)
                        {
                            bool isUpdate = false;
                            if (GoogleIds != null && GoogleIds.Contains(events.EventId) || appIds != null && strEventId.Length > 0 && appIds.Contains(strEventId))
                            {
                                isUpdate = true;
                            }
                            if (!isUpdate)
                            {
                                ExtendedProperty newEp = new ExtendedProperty();
                                newEp.Name = "X-HP-EventId";
                                newEp.Value = objCommonDataFunction.GetNewEventId();
                                events.ExtensionElements.Add(newEp);
                                if (!lstNewlyInsertedEvents.Contains(events))
                                {
                                    lstNewlyInsertedEvents.Add(events);
                                }
                            }
                            else
                            {
                                if (!lstGoogleUpdatedEvents.Contains(events))
                                {
                                    lstGoogleUpdatedEvents.Add(events);
                                }
                            }
                        }
                    }
                }
                // Replaces the public lists, dropping anything left from an earlier call.
                // lstNewlyInsertedEvents itself keeps growing across calls on the same instance.
                lstNewEvents = objFormatConversion.ConvertToEventObjectList(lstNewlyInsertedEvents);
                lstUpdatedEvents = objFormatConversion.ConvertToEventObjectList(lstGoogleUpdatedEvents);
                lstDeletedEvents = objFormatConversion.ConvertToEventObjectList(lstGoogleDeletedEvents);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // Rethrown so GoogleCalendarSynch stops before writing anything to the local
                // store.
                throw;
            }
        }

        /// <summary>
        /// Removes each id from the deleted-events store under "Google". Only the last call's
        /// result is returned: for ids a and b where a succeeds and b fails, the result is false.
        /// An empty list gives false, and an exception stops the loop and returns false.
        /// </summary>
        public bool DeleteEventsFromDeletedEventsXML(List<string> DeletedIds)
        {
            try
            {
                bool result = false;
                foreach (string id in DeletedIds)
                {
                    result = objAppInteraction.DeleteEventFromDeletedEventXML(id, "Google");
                }

                return result;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }


        /// <summary>
        /// Hands the "appId|~|googleId|~|editUri" strings to the local store. Any exception becomes
        /// false without being logged, and GoogleCalendarSynch then leaves the sync date unchanged.
        /// </summary>
        public bool UpdateEventsForGoogleId(List<string> lstAppGoogleIds)
        {
            try
            {
                return objAppInteraction.UpdateEventForGoogleId(lstAppGoogleIds);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Writes the date into the LastCalUpdated element of the first calendars-file child whose
        /// Provider attribute equals strProvider, ignoring case. The element is created if it is
        /// missing, and the file is saved. If no provider matches, nothing is saved and the method
        /// returns false; any exception also returns false.
        /// </summary>
        public bool UpdateGoogleLastUpdatedDate(DateTime dateLastUpdatedDate, string strProvider)
        {
            try
            {
                bool result = false;
                XmlDocument calendarUpdatedDoc = objCommonDataFunction.LoadXMLFile(CommonDataFunctions.CalendarsFile);
                XmlElement toplevelElement = calendarUpdatedDoc.DocumentElement;

                // Fixed en-US formatting keeps the stored text the same whatever the machine's
                // culture, so reading it back must parse with en-US as well.
                string strUpdatedDate = dateLastUpdatedDate.ToString(new CultureInfo("en-US"));
                foreach (XmlNode eachNode in toplevelElement)
                {
                    XmlElement eachChildNode = eachNode as XmlElement;

                    XmlElementEx ElementEx = new XmlElementEx(eachChildNode);
                    if (eachChildNode.GetAttribute("Provider").ToLowerInvariant().CompareTo(strProvider.ToLowerInvariant()) == 0)
                    {
                        
                        if (objCommonDataFunction.CheckTagExists("LastCalUpdated", ElementEx))
                        {
                            // Only the first LastCalUpdated element under the provider node is
                            // overwritten.
                            eachChildNode.GetElementsByTagName("LastCalUpdated").Item(0).InnerXml = strUpdatedDate;
                        }
                        else
                        {
                            XmlNode lastSyncNode = calendarUpdatedDoc.CreateElement("LastCalUpdated");
                            lastSyncNode.InnerXml = strUpdatedDate;
                            eachChildNode.AppendChild(lastSyncNode);
                        }
                        calendarUpdatedDoc.Save(CommonDataFunctions.CalendarsFile);
                        result = true;
                        break;
                        
                    }
                }
                return result;
            }
            catch
            {
                return false;
            }
        }

        #region "Main Method"
        /// <summary>
        /// Synchronizes the application's events with Google Calendar: writes the events changed on Google to
        /// Events.xml, posts the application's new, updated and deleted events in batches, and records the Google
        /// ids and edit URIs they were given. AppInteraction branches on the name of the thread it runs on: the
        /// caller runs this method on a thread named "GCalSync", as it runs WCalServiceClass.WindowsCalendarSynch
        /// on one named "WCalSync", and uses a new GCalInteraction for each sync.
        /// </summary>
        /// <param name="Username">Google account user name</param>
        /// <param name="Password">Google account password</param>
        public void GoogleCalendarSynch(string Username, string Password)
        {
            // Taken before any network traffic, so changes made on Google while this sync runs
            // fall after the date stored at the end and are fetched next time.
            DateTime dateSyncBegan = DateTime.Now;
            DateTime dateFrom;
            try
            {
                if (!Authenticate(Username, Password))
                {
                    return;
                }
                // CreateCalendar runs only when no calendar with the application's title exists;
                // failure of either step ends the sync.
                if (!DoesCalendarExist() && !CreateCalendar())
                {
                    return;
                }
                // A first sync uses MinValue, which selects the two-year window in
                // FetchGoogleEvents and the full branch in FetchApplicationEvents. Otherwise the
                // stored last-updated date is used.
                dateFrom = BelreRio.CommonControls.Common.isFirstSync ? DateTime.MinValue : objCommonDataFunction.GetCalendarLastUpdatedDate("Google");
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return;
            }

            // Fetch from Google Calendar
            try
            {
                // The pull must come first, because FetchApplicationEvents reads the lists this
                // call fills.
                FetchGoogleEvents(dateFrom, DateTime.MinValue);
                objAppInteraction.WriteToXML(lstNewEvents);
                objAppInteraction.WriteToXML(lstUpdatedEvents);
                objAppInteraction.DeleteEventList(lstDeletedEvents);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return;
            }

            // Post to Google Calendar
            try
            {
                FetchApplicationEvents(dateFrom, DateTime.MinValue);
                List<string> lstAppGoogleIds = new List<string>();
                // Posts the insert, update and delete batches in that order, skipping any that are
                // null or empty.
                foreach (AtomFeed batchFeed in new AtomFeed[] { atomInsertedEntries, atomUpdatedEntries, atomDeletedEntries })
                {
                    if (batchFeed == null || batchFeed.Entries.Count == 0)
                    {
                        continue;
                    }
                    AtomFeed batchResult = objCommonDataFunction.calservToken.Insert(new Uri(CommonDataFunctions.strBatchFeedUri), batchFeed);
                    // Responses to the delete batch are not read; only insert and update responses
                    // carry ids worth recording.
                    if (batchFeed == atomDeletedEntries)
                    {
                        continue;
                    }
                    // Each returned entry that carries an X-HP-EventId yields
                    // "localId|~|googleEventId|~|editUri". For example, X-HP-EventId "E1", EventId
                    // "g1" and edit URI U give "E1|~|g1|~|U". Entries without that property add
                    // nothing.
                    foreach (EventEntry eventEntry in batchResult.Entries)
                    {
                        foreach (object aTypedObject in eventEntry.ExtensionElements)
                        {
                            ExtendedProperty ep = aTypedObject as ExtendedProperty;
                            if (ep != null && ep.Name == "X-HP-EventId")
                            {
                                lstAppGoogleIds.Add(ep.Value + "|~|" + eventEntry.EventId + "|~|" + eventEntry.EditUri.ToString());
                                break;
                            }
                        }
                    }
                }
                // On failure the sync date is not advanced, so the next run fetches the same
                // window again.
                if (!UpdateEventsForGoogleId(lstAppGoogleIds))
                {
                    return;
                }

                // Stores the start time in the calendars file and as the last sync date, then
                // clears isFirstSync so the next run is incremental.
                LastSyncDate = dateSyncBegan;
                UpdateGoogleLastUpdatedDate(LastSyncDate, "Google");
                objCommonDataFunction.UpdateLastSyncDate(LastSyncDate, "Google");
                BelreRio.CommonControls.Common.isFirstSync = false;
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return;
            }
        }
        #endregion
    }

}
