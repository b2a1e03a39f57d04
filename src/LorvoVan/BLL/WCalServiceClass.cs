/*
 * Synchronizes events between the application's event store and a Windows Calendar feed: it pulls
 * Windows changes in first, then pushes the application's changes out. WindowsCalendarSynch drives
 * one pass. It points Common.FilePath at the application's .ics file, makes sure the calendar
 * exists, loads the event XML documents, then calls FetchFromWinCal and PostToWinCal; a phase that
 * throws ends the pass. The pull records saved Windows events missing from the app in
 * lstApplicationDeletedEventsID, for the push to delete. Stored dates and Common.isFirstSync
 * choose full or incremental passes.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using BelreRio.DAL.Calendar;
using BelreRio.DAL.Common;
using BelreRio.CommonControls;
using BelreRio.CommonControl;

using BelreRio.Objects;
using LorvoVan.Common;
using System.Globalization;
namespace LorvoVan.BLL
{
    // This class of methods is functionally divided into 5 areas :
    //      i) Create iCal events
    //      ii) Fetch WindowsCalendar Calendar and Application Calendar from WindowsCalendar
    //      iii) Filtering WindowsCalendar Calendar according to the created ApplicationCalendarCalendar
    //      iv) Read/Write data from/to ApplicationCalendarCalendar XML file
    //      v) Upload ApplicationCalendarCalendar events on to WindowsCalendar
    public class WCalServiceClass
    {
        public static double dblInterval = 180000;

        /// <summary>
        /// Ids to remove from Windows Calendar. The pull replaces this list with the app's deleted
        /// ids when there are any, then adds saved Windows events that the app store lacks;
        /// PostToWinCal's first-time branch deletes them. The list is never cleared here, so ids
        /// carry over between passes on the same instance.
        /// </summary>
        List<string> lstApplicationDeletedEventsID = new List<string>();

        FormatConversion objFormatConversion = FormatConversion.Instance;
        AppInteraction objAppInteraction = AppInteraction.Instance;
        /// <summary>
        /// Each instance owns its WCalInteraction. Its objAppInteraction holds the XML and ICS id
        /// lists that FetchFromWinCal resets and PostToWinCal reads.
        /// </summary>
        WCalInteraction objWCalInteraction = new WCalInteraction();
        CommonDataFunctions objCDataFunctions = CommonDataFunctions.Instance;
        // *********************** ii) Fetch WindowsCalendar Calendar and Application Calendar from WindowsCalendar ****************************

        public List<EventObject> WindowsCalendarGetEvents(DateTime datetimeDateFrom, DateTime datetimeDateTill, string WCalFeed)
        {
            // A start equal to the minimum supported date marks a full sync. This comparison, and
            // the one further down, are the only uses of datetimeDateFrom, so its actual value
            // does not narrow what is read from Windows.
            bool needFullSync = (datetimeDateFrom == DateTimeFormatInfo.CurrentInfo.Calendar.MinSupportedDateTime);
            List<EventObject> lstEvents = new List<EventObject>();
            List<string> lstApplicationDeletedEventsIds = objAppInteraction.GetDeletedEventIDs("Windows");
            if (lstApplicationDeletedEventsIds != null )
            {
                if (lstApplicationDeletedEventsIds.Count > 0)
                {
                    lstApplicationDeletedEventsID = lstApplicationDeletedEventsIds;
                }
            }
            
            // Reads every event in the feed. A null or empty result is returned as it is, without
            // filtering.
            lstEvents = objWCalInteraction.GetAllExistingEvents(WCalFeed);
            if (lstEvents != null && lstEvents.Count > 0)
            {
                List<EventObject> lstTmpEvents = new List<EventObject>();
                foreach (EventObject objEvent in lstEvents)
                {
                    bool isdel = false;
                    if (lstApplicationDeletedEventsIds != null && lstApplicationDeletedEventsIds.Count > 0)
                    {
                        for (int i = 0; i < lstApplicationDeletedEventsIds.Count; i++)
                        {
                            if (objEvent.Id == lstApplicationDeletedEventsIds[i].ToString())
                            {
                                isdel = true;
                                break;
                            }
                        }

                    }
                    // A saved Windows event that the app store already has is dropped only on a
                    // first sync. One missing from the store is always dropped, and its id is
                    // queued for deletion from Windows.
                    if (objEvent.EventState == EventObject.EventStates.SavedEvent)
                    {
                        if (objAppInteraction.CheckIFEventExistsinIXDAVIA(objEvent.Id))
                        {

                            if (BelreRio.CommonControls.Common.isFirstSync)
                                isdel = true;
                        }
                        else
                        {
                            isdel = true;
                            if (!lstApplicationDeletedEventsID.Contains(objEvent.Id))
                            {
                                lstApplicationDeletedEventsID.Add(objEvent.Id); 
                            }
                        }                       
                    }
                    if (!isdel)
                    {
                        lstTmpEvents.Add(objEvent);
                    }

                }                
                // lstTmpEvents is never null here, so the filtered list always replaces the
                // fetched one, even when every event was dropped.
                if (lstTmpEvents != null || lstTmpEvents.Count > 0)
                {
                    lstEvents = lstTmpEvents;
                }

                //Event objects have to be converted
                if ((datetimeDateFrom != CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime))
                {
                    // Incremental pass only. Windows events the app lacks are kept. For events it
                    // has, a merged copy is kept only when WCalEventUpdated reports a change, and
                    // unchanged events are dropped. A full pass skips this block and returns the
                    // filtered list without comparing.
                    List<EventObject> _lstEvents = new List<EventObject>();
                    List<EventObject> lstAuditEvents = objAppInteraction.GetAppFilteredEventsOnRange(string.Empty);
                    List<string> lstAppEventsID = new List<string>();

                    if (lstAuditEvents != null)
                    {
                        foreach (EventObject objEvent in lstAuditEvents)
                        {
                            lstAppEventsID.Add(objEvent.Id);
                        }
                    }
                    foreach (EventObject Event in lstEvents)
                    {
                        bool isWCalEventUpdated = false;
                        EventObject objAppEvent = null;
                        objAppEvent = objAppInteraction.GetEventById(Event.Id);
                        if (objAppEvent == null)
                        {
                            // An event unknown to the app is kept if it is new, if the deleted-id
                            // list is null, or if its id is not in that list.
                            if (Event.EventState == EventObject.EventStates.NewEvent || lstApplicationDeletedEventsIds == null || !lstApplicationDeletedEventsIds.Contains(Event.Id))
                            {
                                _lstEvents.Add(Event);
                            }
                        }
                        else
                        {
                            isWCalEventUpdated = objWCalInteraction.WCalEventUpdated(objAppEvent, Event, needFullSync);

                            if (isWCalEventUpdated)
                            {
                                // The merged object built from the app copy and the Windows copy
                                // is what gets written back, not the raw Windows event.
                                EventObject objUpdateEvent = objWCalInteraction.GetUpdatedEventObject(objAppEvent, Event);
                                _lstEvents.Add(objUpdateEvent);
                            }
                        }
                    }
                    lstEvents = _lstEvents;
                }
            }

            return lstEvents;
        }

        // This function builds and writes the .ics file and returns its fully qualified path
        public string CreateEvent(EventObject objEvent, string strFileName)
        {
            // Builds a VCALENDAR wrapper with VERSION 2.0, a PRODID carrying the assembly version,
            // and METHOD:PUBLISH around the single event text from FormatConversion. Lines are
            // separated with Environment.NewLine.
            string mOutResult = string.Empty;
            mOutResult += "BEGIN:VCALENDAR" + Environment.NewLine;
            mOutResult += "VERSION:2.0" + Environment.NewLine;
            mOutResult += "PRODID: -//Microsoft Corporation//HPTS Calendar " + CommonDataFunctions.ApplicationAssemblyVersion + "//EN" + Environment.NewLine;
            mOutResult += "METHOD:PUBLISH" + Environment.NewLine;

            mOutResult += objFormatConversion.ConvertToWCalEventString(objEvent, true);
            mOutResult += "END:VCALENDAR";
            // The file goes under CommonDataFunctions.ImagesPath and is named Event plus
            // strFileName plus .ics. File.Create overwrites an existing file, so reusing
            // strFileName replaces the earlier event file.
            string strFile = "\\Event" + strFileName + ".ics";
            string strPath = CommonDataFunctions.ImagesPath + strFile;
            using (FileStream objFileStream = File.Create(strPath))
            using (StreamWriter objWriter = new StreamWriter(objFileStream))
            {
                objWriter.Write(mOutResult);
            }

            return strPath;
        }
        // *********************** Upload Application calendar on to WindowsCalendar ****************************
        // This function uploads given events on to WindowsCalendar
        public bool WindowsCalendarInsertEvents(List<EventObject> lstEvents, string WCalFeed)
        {
            // A throwing insert is logged and reported as false; otherwise the result of
            // InsertEvents is returned.
            bool isReturn = false;

            try
            {
                isReturn = objWCalInteraction.InsertEvents(lstEvents, WCalFeed);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }

            return isReturn;
        }

        // ***************
        // This function updates given events on WindowsCalendar
        public bool WindowsCalendarUpdateEvents(List<EventObject> lstEvents, string WCalFeed)
        {
            // The same pattern as the insert: an exception is logged and becomes false.
            bool isReturn = false;

            try
            {
                isReturn = objWCalInteraction.UpdateEvents(lstEvents, WCalFeed);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }

            return isReturn;
        }

        // ***************
        // This function is used to delete given events from WindowsCalendar
        public bool WindowsCalendarDeleteEvents(List<string> lstEvents, string WCalFeed)
        {
            // The same pattern again. PostToWinCal ignores this result, so a failed delete does
            // not stop the push.
            bool isReturn = false;

            try
            {
                isReturn = objWCalInteraction.DeleteEvent(lstEvents, WCalFeed);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }

            return isReturn;
        }
        // ***************
        private void PostToWinCal(string WCalFeed)
        {
            // Key under which this calendar's last-updated and last-sync dates are read and
            // written.
            const string strCALENDAR = "Windows";
            List<string> lstWCalDeletedEventsID;

            List<EventObject> lstApplicationCalendar_Events;
            List<EventObject> lstApplicationCalendar_AddEvents = new List<EventObject>();
            List<EventObject> lstApplicationCalendar_UpdateEvents;

            bool IsSuccessInserted = false;
            bool IsSuccessUpdated = false;

            try
            {
                // The last date the app pushed to Windows. A first sync forces DateTime.MinValue,
                // which equals the minimum supported date when the current culture uses the
                // Gregorian calendar, so that case takes the first-time branch.
                DateTime dt = objCDataFunctions.GetCalendarLastUpdatedDate(strCALENDAR);
                if (BelreRio.CommonControls.Common.isFirstSync)
                    dt = DateTime.MinValue;

                if (dt == CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                {
                    // First time
                    lstApplicationCalendar_AddEvents = ApplicationCalendarGetEvents(string.Empty);
                    // Every event ApplicationCalendarGetEvents returns here is inserted; nothing
                    // is sent as an update on this branch.
                    if (lstApplicationCalendar_AddEvents != null && lstApplicationCalendar_AddEvents.Count > 0)
                    {
                        IsSuccessInserted = WindowsCalendarInsertEvents(lstApplicationCalendar_AddEvents, WCalFeed);
                    }
                    // Ids gathered by the pull are deleted from Windows. The feed switches to
                    // strIcsFile when that is set, and after the delete it is set to strIcsFile in
                    // any case.
                    if (lstApplicationDeletedEventsID != null && lstApplicationDeletedEventsID.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(objCDataFunctions.strIcsFile))
                        {
                            WCalFeed = objCDataFunctions.strIcsFile;
                        }
                        WindowsCalendarDeleteEvents(lstApplicationDeletedEventsID, WCalFeed);
                        WCalFeed = objCDataFunctions.strIcsFile;
                    }
                }
                else
                {
                    // Get deleted events(by Application) from WindowsCalendar

                    WindowsCalendarGetDeletedEvents();

                    // Mark up dirty events and Delete them from WindowsCalendar
                    // get events which are deleted from local DB

                    lstWCalDeletedEventsID = ApplicationCalendarGetDeletedEvents();

                    // App-side deletions are removed from Windows before any insert or update,
                    // with the same feed switch as the first-time branch. The delete result is not
                    // checked.
                    if (lstWCalDeletedEventsID != null && lstWCalDeletedEventsID.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(objCDataFunctions.strIcsFile))
                        {
                            WCalFeed = objCDataFunctions.strIcsFile;
                        }
                        WindowsCalendarDeleteEvents(lstWCalDeletedEventsID, WCalFeed);
                        WCalFeed = objCDataFunctions.strIcsFile;
                    }

                    lstApplicationCalendar_Events = ApplicationCalendarGetEvents("Windows");
                    lstApplicationCalendar_AddEvents = new List<EventObject>();
                    lstApplicationCalendar_UpdateEvents = new List<EventObject>();
                    // An event becomes an update when it carries a Windows calendar id other than
                    // "none" (compared case-insensitively) and is not being deleted; every other
                    // event becomes an insert. A null event list or a null VistaCalendarId throws
                    // here, and the outer catch ends the push without recording any dates.
                    foreach (EventObject eObj in lstApplicationCalendar_Events)
                    {
                        if (eObj.VistaCalendarId.ToLowerInvariant() != "none" && (lstWCalDeletedEventsID == null || !lstWCalDeletedEventsID.Contains(eObj.Id)))
                        {
                            lstApplicationCalendar_UpdateEvents.Add(eObj);
                        }
                        else
                        {
                            lstApplicationCalendar_AddEvents.Add(eObj);
                        }
                    }
                    // Inserts run only when the interaction's XML id list exists. They also run
                    // when there are no new events but that list is non-empty, so InsertEvents can
                    // receive an empty list.
                    if (objWCalInteraction.objAppInteraction.lstXMLEventIds != null)
                    {
                        if ((lstApplicationCalendar_AddEvents != null && lstApplicationCalendar_AddEvents.Count > 0)
                            || objWCalInteraction.objAppInteraction.lstXMLEventIds.Count > 0)
                        {
                            IsSuccessInserted = WindowsCalendarInsertEvents(lstApplicationCalendar_AddEvents, WCalFeed);
                        }
                    }
                    if (lstApplicationCalendar_UpdateEvents != null && lstApplicationCalendar_UpdateEvents.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(objCDataFunctions.strIcsFile))
                        {
                            WCalFeed = objCDataFunctions.strIcsFile;
                        }
                        IsSuccessUpdated = WindowsCalendarUpdateEvents(lstApplicationCalendar_UpdateEvents, WCalFeed);
                    }
                    lstWCalDeletedEventsID = ApplicationCalendarGetDeletedEvents();
                }

                // The calendar's last-updated date advances only after a successful insert or
                // update. The last-sync date advances on every push that reaches this point.
                if (IsSuccessInserted || IsSuccessUpdated)
                {
                    objCDataFunctions.UpdateCalendarLastUpdatedDate(DateTime.Now, strCALENDAR);
                }

                objCDataFunctions.UpdateLastSyncDate(DateTime.Now, strCALENDAR);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so WindowsCalendarSynch still clears
                // isFirstSync after a failed push.
                ExceptionLogger.AppendToLog(e);
            }
        }
        // ***************
        // This function gets events to be synchronized on to WindowsCalendar
        public List<EventObject> ApplicationCalendarGetEvents(string SynchCalendar)
        {
            try
            {
                // Copies the ICS id list from the interaction's AppInteraction to this class's
                // AppInteraction when the list is present. The events are then requested from the
                // interaction's AppInteraction, and a failure is logged and returns null.
                if (objWCalInteraction.objAppInteraction.lstICSEventIds != null)
                {
                    objAppInteraction.lstICSEventIds = objWCalInteraction.objAppInteraction.lstICSEventIds;
                }
                return objWCalInteraction.objAppInteraction.GetAppFilteredEventsOnRange(SynchCalendar);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return null;
            }
        }

        // ***************
        // This function gets Deleted Application events to be synchronized on to WindowsCalendar
        public List<string> ApplicationCalendarGetDeletedEvents()
        {
            try
            {
                // Failures become null. Both callers in PostToWinCal check for null before using
                // the list.
                return objAppInteraction.GetDeletedEventIDs("Windows");
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return null;
            }
        }
        public bool WindowsCalendarGetDeletedEvents()
        {
            try
            {
                // Failures become false. PostToWinCal calls this only for its effect and ignores
                // the result.
                return objAppInteraction.GetWindowsCalendarDeletedEvents();
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return false;
            }
        }

        // ***************
        // This function writes the events from WindowsCalendar on to the XML File
        public bool ApplicationCalendarWriteToXML(List<EventObject> lstEvents, string WCalFeed)
        {
            bool IsSuccessUpdated = false;

            try
            {
                // Writes the pulled events to the application's XML store first, then sends the
                // same events back to Windows as updates; the returned flag is the update result
                // only. Exceptions are logged and rethrown, and FetchFromWinCal wraps them.
                objAppInteraction.WriteToXML(lstEvents);
                IsSuccessUpdated = WindowsCalendarUpdateEvents(lstEvents, WCalFeed);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                throw;
            }

            return IsSuccessUpdated;
        }
        #region "Fetch from WindowsCalendarCalendar"
        public void ResetCalendarUpdateDate()
        {
            // Sets the app and calendar last-updated dates to the minimum supported date. That is
            // the value FetchFromWinCal and PostToWinCal compare against to choose full passes.
            // The last-sync date still records now.
            objAppInteraction.UpdateAppLastUpdatedDate(CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime, "Windows");
            objCDataFunctions.UpdateCalendarLastUpdatedDate(CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime,"Windows");
            objCDataFunctions.UpdateLastSyncDate(DateTime.Now, "Windows");
        }
        // This function gets events from WindowsCalendar newer than the last sync date
        // and saves them to the XML file
        private void FetchFromWinCal(string strWCalFeed)
        {
            List<EventObject> lstWCalEvents = new List<EventObject>();

            // Reset Event ID for same event after sync
            objWCalInteraction.objAppInteraction.lstXMLEventIds = new List<string>();
            // Both id lists on the interaction's AppInteraction start empty for each pass, before
            // the pull runs.
            objWCalInteraction.objAppInteraction.lstICSEventIds = new List<string>();
            // A first sync, or a stored minimum date, selects a full read; otherwise the pass is
            // incremental. WindowsCalendarGetEvents only checks whether its start is the minimum,
            // so the stored date does not bound the read.
            DateTime lastSyncDateForCalendar = objCDataFunctions.GetApplicationLastUpdatedDate("Windows");
            if (BelreRio.CommonControls.Common.isFirstSync)
                lastSyncDateForCalendar = DateTime.MinValue;

            bool IsSuccessUpdated = false;

            if (lastSyncDateForCalendar == CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
            {
                lstWCalEvents = WindowsCalendarGetEvents(DateTimeFormatInfo.CurrentInfo.Calendar.MinSupportedDateTime, DateTimeFormatInfo.CurrentInfo.Calendar.MinSupportedDateTime, strWCalFeed);
            }
            else
            {
                lstWCalEvents = WindowsCalendarGetEvents(lastSyncDateForCalendar, DateTimeFormatInfo.CurrentInfo.Calendar.MinSupportedDateTime, strWCalFeed);
            }

                // Write errors are rethrown, wrapped with this method's name. WindowsCalendarSynch
                // logs them and skips the push.
                if (lstWCalEvents != null && lstWCalEvents.Count > 0)
                {
                    try
                    {
                        IsSuccessUpdated = ApplicationCalendarWriteToXML(lstWCalEvents, strWCalFeed);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("@ FetchFromWinCal()", e);
                    }
                }

            // On a full read the app date advances even when nothing was written, so the next pass
            // is incremental. On an incremental pass it advances only after a successful write.
            if (IsSuccessUpdated || lastSyncDateForCalendar == CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
            {
                {
                    objAppInteraction.UpdateAppLastUpdatedDate(DateTime.Now, "Windows");
                }
            }
        }
        #endregion
        // *********************** Main function ****************************
        #region "Main Method"
        public void WindowsCalendarSynch()
        {
            try
            {
                // Path of the application's calendar file: the Windows Calendar folder, then a
                // Calendars subfolder, then the application name with .ics.
                BelreRio.CommonControls.Common.FilePath = CommonDataFunctions.strWCalFolderPath + "\\Calendars\\" + CommonDataFunctions.strAppName + ".ics";
                // Creates the application calendar when it is missing, then loads the ics file. A
                // failure here is logged and ends the sync before any event moves.
                if (!objWCalInteraction.DoesCalendarExist())
                {
                    objWCalInteraction.CreateApplicationCalendar();
                }
                objWCalInteraction.GetIcsFile();
            }catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return;
            }


            // Fetch from WindowsCalendarCalendar 

            try
            {
                // The event and event-email XML documents are reloaded into Common on every sync,
                // before the pull.
                BelreRio.CommonControls.Common.xmlDocEvents = objCDataFunctions.LoadEventXMLFile();
                BelreRio.CommonControls.Common.xmlDocEventsEmail = objCDataFunctions.LoadEventEMailXMLFile();
                FetchFromWinCal(objCDataFunctions.strIcsFile);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return;
            }
            // Fetch from WindowsCalendarCalendar 
            // Post to WindowsCalendarCalendar 
            try
            {
                PostToWinCal(objCDataFunctions.strIcsFile);
                // isFirstSync is cleared whenever PostToWinCal returns, which it does even after
                // logging its own failure. A failed pull returns earlier and keeps the first-sync
                // state.
                BelreRio.CommonControls.Common.isFirstSync = false;
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return;
            }
            // Post to WindowsCalendarCalendar 
            objAppInteraction.lstICSEventIds = new List<string>();
            // Both ICS id lists are emptied only at the end of a completed sync. An early return
            // above skips this, and the next FetchFromWinCal resets only the interaction's list.
            objWCalInteraction.objAppInteraction.lstICSEventIds = new List<string>();
        }

        #endregion
    }
}
