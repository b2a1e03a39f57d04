/*
 * Reads and rewrites a local iCalendar (ICS) text file of synced events, working only by string
 * search and replace on the ICS text. GetListOfEventObjects strips the header, VTODO blocks and
 * the closing tag from a feed string, then turns each VEVENT piece into an EventObject.
 * InsertEvents, UpdateEvents and DeleteEvent each build a complete new ICS string, then delete and
 * rewrite the file at CommonControls.Common.FilePath. After a successful rewrite the new text goes
 * into the shared strIcsFile field of the CommonDataFunctions singleton, so that string should be
 * the feed given to the next call. CreateApplicationCalendar writes an empty calendar and sets
 * isFirstSync, which makes InsertEvents push every event it receives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Controls;
using LorvoVan.Common;
using System.Windows;
using BelreRio.Classes;
using BelreRio.Objects;
using BelreRio.CommonControls;
using BelreRio.DAL.Common;

namespace BelreRio.DAL.Calendar
{
    /// <summary>
    /// Windows calendar side of CalendarInteraction. Authenticate and the two filter overrides
    /// return fresh empty results, so all real behaviour is the ICS text handling below.
    /// </summary>
    class WCalInteraction : CalendarInteraction
    {
        #region Global Declaration

        /// <summary>
        /// Shared singletons. The conversion instance turns event blocks into EventObjects and
        /// back, AppInteraction holds the id lists and the app-side XML updates, and
        /// CommonDataFunctions caches the current ICS text in strIcsFile.
        /// </summary>
        FormatConversion objFormatConversion = FormatConversion.Instance;
        public AppInteraction objAppInteraction = AppInteraction.Instance;
        CommonDataFunctions objComDataFunc = CommonDataFunctions.Instance;

        #endregion

        #region Constructor

        public WCalInteraction() { }

        #endregion

        #region Overriden Functions

        // gets feed and copnverts entries in ExistingEntries
        public override List<EventObject> GetAllExistingEvents(string WCalFeed)
        {
            // Returns null when the folder or file is missing, when the feed is null, or when an
            // exception is logged here or in the parser. A feed with no events gives an empty list
            // instead, so callers must handle both results.
            try
            {
                if (DoesCalendarExist())
                {
                    string strCalUrl = WCalFeed;
                    if (strCalUrl != null)
                      return GetListOfEventObjects(strCalUrl);
                }
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return null;
            }
            return null;
        }

        public bool WCalEventUpdated(EventObject ObjEventOriginal,EventObject ObjEventNew, bool boolGetAll)
        {
            try
            {
                bool isUpdated = false;
                // Comparison only runs when the original is not waiting to be pushed to Windows,
                // or when boolGetAll forces it. For example, with SyncToWinCalNeeded true and
                // boolGetAll false the result is false even if the titles differ.
                if (!ObjEventOriginal.SyncToWinCalNeeded || boolGetAll)
                {
                    if (ObjEventOriginal.Date_From != ObjEventNew.Date_From)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.Date_To != ObjEventNew.Date_To)
                    {
                        isUpdated =true ;
                    }

                    if (ObjEventOriginal.Time_From != ObjEventNew.Time_From)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.Time_To != ObjEventNew.Time_To)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.Description != ObjEventNew.Description)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.IsAllDay != ObjEventNew.IsAllDay)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.IsRecurring != ObjEventNew.IsRecurring)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.Reminder != ObjEventNew.Reminder)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.Repeat != ObjEventNew.Repeat)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.Title != ObjEventNew.Title)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.UserEmailList != ObjEventNew.UserEmailList)
                    {
                        isUpdated = true;
                    }

                    if (ObjEventOriginal.Where != ObjEventNew.Where)
                    {
                        isUpdated = true;
                    }

                    // A GoogleId difference counts only when neither side is the literal "None".
                    // So "abc" against "None" is not reported as an update, but "abc" against
                    // "xyz" is.
                    if ((ObjEventOriginal.GoogleId != ObjEventNew.GoogleId) && ObjEventOriginal.GoogleId != "None" && ObjEventNew.GoogleId != "None")
                    {
                        isUpdated = true;
                    }

                    if ((ObjEventOriginal.AlarmId != ObjEventNew.AlarmId))
                    {
                        isUpdated = true;
                    }
                }
                return isUpdated;

            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }
        }

        /// <summary>
        /// Parses a whole ICS string into events. Text without BEGIN:VEVENT gives an empty list,
        /// and any exception gives null after logging.
        /// </summary>
        public List<EventObject> GetListOfEventObjects(string WCalString)
        {
            List<EventObject> existingEvents = new List<EventObject>();
            EventObject ObjEvent = new EventObject();
            string strDeltletedEventString = string.Empty;

            try
            {
                if (WCalString.Contains("BEGIN:VEVENT"))
                {
                    //first part is containing the calendar information
                    strDeltletedEventString = WCalString.Substring(0, WCalString.IndexOf("BEGIN:VEVENT"));
                    // Removes every occurrence of the header text, so the string now starts at the
                    // first BEGIN:VEVENT. If the text already starts with BEGIN:VEVENT the header
                    // is empty, Replace throws on an empty search string, and the method logs and
                    // returns null.
                    WCalString = WCalString.Replace(strDeltletedEventString, "");

                    //start and end indexes of a string which is not needed , 
                    int intStartIndx = 0;
                    int intEndIndx = 0;
                    strDeltletedEventString = string.Empty;

                    //Remove all ToDo items from the event calendar , we do not want to synchronize the todo list items

                    while (WCalString.Contains("BEGIN:VTODO"))
                    {
                        // Each pass cuts from BEGIN:VTODO up to the start of END:VTODO, so the
                        // END:VTODO marker itself stays behind in the text. The loop ends because
                        // each pass removes one BEGIN:VTODO. A VTODO with no END:VTODO makes
                        // IndexOf return -1, Substring throws, and the result is null.
                        intStartIndx = WCalString.IndexOf("BEGIN:VTODO");
                        intEndIndx = WCalString.IndexOf("END:VTODO", intStartIndx);
                        strDeltletedEventString = WCalString.Substring(0, intStartIndx);
                        strDeltletedEventString += WCalString.Substring(intEndIndx);
                        WCalString = strDeltletedEventString;
                    }

                    // remove the calendar detail as it is no more needed
                    if (WCalString.Contains("END:VCALENDAR"))
                    {
                        // Everything from the closing tag onward is dropped, so the last event
                        // piece ends at its own END:VEVENT.
                        WCalString = WCalString.Substring(0, WCalString.IndexOf("END:VCALENDAR"));
                    }

                    // Each piece lacks its BEGIN:VEVENT marker but keeps its END:VEVENT and any
                    // text up to the next event. RemoveEmptyEntries discards the empty piece
                    // before the first marker.
                    string[] arrEvents = WCalString.Split(new string[] { "BEGIN:VEVENT" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string eventDetails in arrEvents)
                    {
                        ObjEvent = objFormatConversion.ConvertToEventObjectFromWCalString(eventDetails);
                        if (ObjEvent != null)
                        {
                            // Every converted event's id is recorded when the shared list exists,
                            // including events skipped by the date check below.
                            if (objAppInteraction.lstICSEventIds != null)
                            {
                                objAppInteraction.lstICSEventIds.Add(ObjEvent.Id);
                            }
                            // Events whose start equals the current calendar's minimum supported
                            // date are recorded above but left out of the returned list.
                            if (ObjEvent.Date_From != CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime)
                            {
                                existingEvents.Add(ObjEvent);
                            }
                        }

                    }
                }

                return existingEvents;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return null;
            }
        }

        /// <summary>
        /// Loads the whole ICS file into the shared cache. A missing or unreadable file is logged
        /// and the cached text keeps its previous value.
        /// </summary>
        public void GetIcsFile()
        {
            try
            {
                using (FileStream calStrem = new FileStream(CommonControls.Common.FilePath, FileMode.Open, FileAccess.Read))
                using (StreamReader calReader = new StreamReader(calStrem))
                {
                    calReader.DiscardBufferedData();
                    objComDataFunc.strIcsFile = calReader.ReadToEnd();
                }
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
            }
        }

        /// <summary>
        /// No login is needed for a local file, so every set of arguments returns a new object.
        /// </summary>
        public override object Authenticate(object Service, string Username, string Password)
        {
            return new object();
        }

        /// <summary>
        /// Removes the event blocks from the file first, and only if that succeeds removes each id
        /// from the deleted-event XML under "Windows". The return value is the result of the last
        /// XML deletion. With ids A and B, a failure on A followed by success on B returns true. An
        /// empty list returns true without touching anything.
        /// </summary>
        public override bool DeleteEvent(List<string> lstEvents, string WCalFeed)
        {
            bool deleted = false;
            List<string> lstEventsToDelete = new List<string>();
            try
            {
                //First delete the event from Windows Calendar
                deleted = DeleteEventFromWinCal(lstEvents, WCalFeed);
                //Now as the events has been deleted from the Windows calendar
                //Now delete the events from the Xml file
                if (deleted)
                {
                    lstEventsToDelete = lstEvents;
                }
                if (lstEventsToDelete != null && lstEventsToDelete.Count > 0)
                {
                    foreach (string eventId in lstEventsToDelete)
                    {
                        deleted = objAppInteraction.DeleteEventFromDeletedEventXML(eventId, "Windows");
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
            }
            return deleted;
        }

        /// <summary>
        /// The range and status arguments are not used, and the result is always an empty list.
        /// </summary>
        public override List<EventObject> GetCalFilteredEventsOnRange(DateTime datetimeDateFrom, DateTime datetimeDateTill, EventClass.StatusFilter StatusFilter)
        {
            return new List<EventObject>();
        }

        /// <summary>
        /// Both dates are ignored and an empty list is returned.
        /// </summary>
        public override List<EventObject> GetDaysFilteredEvents(DateTime dateTimePublishedOn, DateTime dateTimeUpdatedOn)
        {
            return new List<EventObject>();
        }

        // add event to cal feed and rewrite intp file with added entries 
        public override bool InsertEvents(List<EventObject> lstEvents, string WCalFeed)
        {
            // Only events flagged for Windows, or every event during first sync, are written. New
            // ones become fresh VEVENT blocks appended before the closing tag, and ones already
            // present are replaced in place within WCalFeed.
            try
            {
                List<EventObject> lstEventsForInsert = new List<EventObject>();

                int intUpdatedAppEventsCount = 0;
                string strResult = string.Empty;
                string strWCalEventForInsert = string.Empty;
                // The list reference held at the start is assigned back to the shared field when
                // the file write fails.
                List<string> lstEventIds = objAppInteraction.lstXMLEventIds;
                foreach (EventObject eventObj in lstEvents)
                {
                    strResult = string.Empty;
                    //Insert the local calendar events which are needed to sync with the Windows calendar
                    if (eventObj.SyncToWinCalNeeded || CommonControls.Common.isFirstSync)
                    {
                        // Presence is a case-insensitive substring search for the id anywhere in
                        // the feed text, not only on UID lines.
                        if (!WCalFeed.ToLowerInvariant().Contains(eventObj.Id.ToLowerInvariant()))
                        {
                            strResult = objFormatConversion.ConvertToWCalEventString(eventObj, true);
                        }
                        else
                        {
                            WCalFeed = GetUpdatedWinCalEvent(eventObj, WCalFeed);
                            // A failed in-place replacement aborts the whole batch at once, before
                            // any file write.
                            if (string.IsNullOrEmpty(WCalFeed))
                            {
                                return false;
                            }
                        }
                        // Only newly converted events get VistaCalendarId set to Id and their sync
                        // flags cleared. Replaced events keep their flags here.
                        if (!string.IsNullOrEmpty(strResult))
                        {
                            eventObj.VistaCalendarId = eventObj.Id;
                            eventObj.SyncToAppCalNeeded = false;
                            eventObj.SyncToWinCalNeeded = false;
                            lstEventsForInsert.Add(eventObj);
                        }
                        strWCalEventForInsert = strWCalEventForInsert + strResult;
                    }
                }
                // The file is rewritten only when there are new blocks or during first sync. On
                // first sync with nothing new, the feed is written back as it stands, including
                // any in-place replacements.
                if (!string.IsNullOrEmpty(strWCalEventForInsert) || CommonControls.Common.isFirstSync)
                {
                    if (!InsertEventIntoWinCal(strWCalEventForInsert, WCalFeed))
                    {
                        objAppInteraction.lstXMLEventIds = lstEventIds;
                        return false;
                    }
                }

                // App ids are updated for every event passed in, not just the inserted ones. The
                // count output is not used.
                objAppInteraction.UpdateEventAppId(lstEvents, out intUpdatedAppEventsCount);
                return true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }
        }

        // update event to cal feed and rewrite intp file with added entries 
        public override bool UpdateEvents(List<EventObject> lstEvents, string WCalFeed)
        {
            // Rewrites each given event's block, then saves the whole file. A null or empty list
            // returns false without touching the file.
            try
            {
                if (lstEvents != null && lstEvents.Count > 0)
                {
                    int intUpdatedEvents = 0;
                    string strICSFile = WCalFeed;
                    string strUpdatedICSFile;
                    // Every closing tag is removed so replacements work on an open calendar. A
                    // single END:VCALENDAR is appended again once all events are done.
                    strUpdatedICSFile = strICSFile.Replace("END:VCALENDAR", "");
                    foreach (EventObject eventObj in lstEvents)
                    {
                        strUpdatedICSFile = GetUpdatedWinCalEvent(eventObj, strUpdatedICSFile);
                        if (string.IsNullOrEmpty(strUpdatedICSFile))
                        {
                            return false;
                        }
                        // After each successful replacement, all events in the list get their
                        // flags set, including ones not yet processed. If a later event fails and
                        // false is returned, those flags are already changed but the file is not
                        // written.
                        foreach (EventObject objEvent in lstEvents)
                        {
                            objEvent.SyncToAppCalNeeded = false;
                            objEvent.SyncToGCalNeeded = true;
                            objEvent.SyncToWinCalNeeded = false;
                        }
                    }
                    strUpdatedICSFile = strUpdatedICSFile + "END:VCALENDAR";
                    // The file is deleted before CreateNew recreates it. If writing then throws,
                    // the calendar file stays missing, the error is logged, and false is returned.
                    File.Delete(CommonControls.Common.FilePath);
                    //Now write the updated text to Public Calendar iCS file
                    using (FileStream fsCal = new FileStream(CommonControls.Common.FilePath, FileMode.CreateNew, FileAccess.ReadWrite))
                    using (StreamWriter strmwrtr = new StreamWriter(fsCal))
                    {
                        strmwrtr.Write(strUpdatedICSFile);
                    }
                    // Keeps the cache equal to the text just written, so the next call can use it
                    // as its feed.
                    objComDataFunc.strIcsFile = strUpdatedICSFile;
                    objAppInteraction.UpdateEventAppId(lstEvents, out intUpdatedEvents);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }
        }

        /// <summary>
        /// isFirstSync is set before any disk work, so it stays true even if a later step fails.
        /// FileMode.Create overwrites an existing calendar with the empty template. Both
        /// last-updated dates are then reset to the minimum supported date, and the sync date is
        /// set to now, all under "Windows".
        /// </summary>
        public bool CreateApplicationCalendar()
        {
            try
            {
                CommonControls.Common.isFirstSync = true;
                if (System.IO.Directory.Exists(CommonDataFunctions.strWCalFolderPath) == false)
                {
                    System.IO.Directory.CreateDirectory(CommonDataFunctions.strWCalFolderPath);
                }

                if (System.IO.Directory.Exists(CommonDataFunctions.strWCalFolderPath + "/Calendars") == false)
                {
                    System.IO.Directory.CreateDirectory(CommonDataFunctions.strWCalFolderPath + "/Calendars");
                }

                //Now write the updated text to Public Calendar iCS file
                using (FileStream fsCal = new FileStream(CommonControls.Common.FilePath, FileMode.Create, FileAccess.Write))
                using (StreamWriter strmwrtr = new StreamWriter(fsCal))
                {
                    strmwrtr.Write(GetApplicationCalendarBasicFormat());
                }
                objAppInteraction.UpdateAppLastUpdatedDate(CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime, "Windows");
                //Update the calendar Last Updated date also
                objComDataFunc.UpdateCalendarLastUpdatedDate(CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime, "Windows");
                objComDataFunc.UpdateLastSyncDate(DateTime.Now, "Windows");
                return true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }
        }

        //This function checks if the user folder and the calendar file are present

        public bool DoesCalendarExist()
        {
            // Both the folder and the calendar file must exist. A folder alone returns false.
            if ((Directory.Exists(CommonDataFunctions.strWCalFolderPath) == true) && (File.Exists(CommonControls.Common.FilePath)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a calendar with no events. END:VCALENDAR has no trailing newline and is the
        /// anchor InsertEventIntoWinCal replaces to add events. Parsing this text gives an empty
        /// list because there is no BEGIN:VEVENT.
        /// </summary>
        private string GetApplicationCalendarBasicFormat()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("BEGIN:VCALENDAR");
            strBuilder.Append(Environment.NewLine);
            strBuilder.Append("VERSION:2.0");
            strBuilder.Append(Environment.NewLine);
            //consider the AssemblyVersion for the PRODID tag
            strBuilder.Append("PRODID: -//Microsoft Corporation//IXDAVIA Calendar " + CommonDataFunctions.ApplicationAssemblyVersion +"//EN");
            strBuilder.Append(Environment.NewLine);
            strBuilder.Append("METHOD:PUBLISH");
            strBuilder.Append(Environment.NewLine);
            strBuilder.Append("END:VCALENDAR");

            return strBuilder.ToString();
        }

        // replaces an event of the cal feed with its updated version
        private string GetUpdatedWinCalEvent(BelreRio.Objects.EventObject objEventUpdated, string WCalFeed)
        {
            // Returns the whole feed with one event block swapped for a freshly converted version.
            // An empty string means failure, and callers treat that as abort. The block is looked
            // up by VistaCalendarId first, then by Id. A null VistaCalendarId makes the lookup
            // throw internally and return empty, so Id is tried next.
            try
            {
                if (objEventUpdated != null && !string.IsNullOrEmpty(WCalFeed))
                {
                    string strWinCalFileString = WCalFeed;
                    string strEventFromICS = string.Empty;
                    string strUpdatedICSString = string.Empty;

                    strEventFromICS = GetWinCalEventById(objEventUpdated.VistaCalendarId, strWinCalFileString);

                    if ( string.IsNullOrEmpty(strEventFromICS))
                    {
                        strEventFromICS = GetWinCalEventById(objEventUpdated.Id, strWinCalFileString);
                    }
                    if (string.IsNullOrEmpty(strEventFromICS))
                    {
                        return string.Empty;
                    }

                    // The block is parsed and the new values are copied onto it. Fields that
                    // GetUpdatedEventObject does not copy keep the values read from the file.
                    BelreRio.Objects.EventObject objEvent = objFormatConversion.ConvertToEventObjectFromWCalString(strEventFromICS);

                    strUpdatedICSString = objFormatConversion.ConvertToWCalEventString(GetUpdatedEventObject(objEvent , objEventUpdated), true);

                    if (string.IsNullOrEmpty(strUpdatedICSString))
                    {
                        return string.Empty;
                    }

                    // The located block is trimmed and replaced. Replace changes every identical
                    // occurrence of that text in the feed.
                    strWinCalFileString = strWinCalFileString.Replace(strEventFromICS.Trim(), strUpdatedICSString);

                    return strWinCalFileString;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the first occurrence of the id anywhere in the text, then the last BEGIN:VEVENT
        /// before it and the first END:VEVENT after that. The added 10 is the length of
        /// "END:VEVENT". For example, with BEGIN at 100 and END found 250 characters later, 260
        /// characters are taken from 100. The line break after the marker is not included. Matching
        /// here is case-sensitive. An id that only appears before any BEGIN:VEVENT makes Substring
        /// throw, and the method logs and returns empty.
        /// </summary>
        private string GetWinCalEventById(string WindowsCalendarId, string CalendarICS)
        {
            string strOutputString = CalendarICS;
            int intFndStrIndx = 0;
            int intStartingVeventIndex = 0;
            int intEndVeventIndex = 0;
            string strIntrmdText = string.Empty;
            string strOutputtext = string.Empty;
            try
            {
                if (!strOutputString.Contains(WindowsCalendarId))
                {
                    return string.Empty;
                }

                intFndStrIndx = strOutputString.IndexOf(WindowsCalendarId);
                strIntrmdText = strOutputString.Substring(0, intFndStrIndx);
                intStartingVeventIndex = strIntrmdText.LastIndexOf("BEGIN:VEVENT");
                strIntrmdText = strOutputString.Substring(intStartingVeventIndex);
                intEndVeventIndex = strIntrmdText.IndexOf("END:VEVENT");
                strOutputtext = strOutputString.Substring(intStartingVeventIndex, (intEndVeventIndex + 10));
                return strOutputtext;

            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies values from ObjEventNew onto ObjEventOriginal and returns that same object. Id
        /// and VistaCalendarId are copied unconditionally, and each listed field is copied when it
        /// differs. Fields not listed keep the original's values. Any exception, such as a null
        /// argument, is logged and returns null.
        /// </summary>
        public BelreRio.Objects.EventObject GetUpdatedEventObject(BelreRio.Objects.EventObject ObjEventOriginal, BelreRio.Objects.EventObject ObjEventNew)
        {

            try
            {
                ObjEventOriginal.Id = ObjEventNew.Id;
                ObjEventOriginal.VistaCalendarId = ObjEventNew.VistaCalendarId;
                #region
                if (ObjEventOriginal.Updated != ObjEventNew.Updated)
                {
                    ObjEventOriginal.Updated = ObjEventNew.Updated;
                }


                if (ObjEventOriginal.Date_From != ObjEventNew.Date_From)
                {
                    ObjEventOriginal.Date_From = ObjEventNew.Date_From;
                }

                if (ObjEventOriginal.Date_To != ObjEventNew.Date_To)
                {
                    ObjEventOriginal.Date_To = ObjEventNew.Date_To;
                }

                if (ObjEventOriginal.Time_From != ObjEventNew.Time_From)
                {
                    ObjEventOriginal.Time_From = ObjEventNew.Time_From;
                }

                if (ObjEventOriginal.Time_To != ObjEventNew.Time_To)
                {
                    ObjEventOriginal.Time_To = ObjEventNew.Time_To;
                }

                if (ObjEventOriginal.Description != ObjEventNew.Description)
                {
                    ObjEventOriginal.Description = ObjEventNew.Description;
                }

                if (ObjEventOriginal.IsAllDay != ObjEventNew.IsAllDay)
                {
                    ObjEventOriginal.IsAllDay = ObjEventNew.IsAllDay;
                }

                if (ObjEventOriginal.IsRecurring != ObjEventNew.IsRecurring)
                {
                    ObjEventOriginal.IsRecurring = ObjEventNew.IsRecurring;
                }

                if (ObjEventOriginal.Published != ObjEventNew.Published)
                {
                    ObjEventOriginal.Published = ObjEventNew.Published;
                }

                if (ObjEventOriginal.Reminder != ObjEventNew.Reminder)
                {
                    ObjEventOriginal.Reminder = ObjEventNew.Reminder;
                }

                if (ObjEventOriginal.Repeat != ObjEventNew.Repeat)
                {
                    ObjEventOriginal.Repeat = ObjEventNew.Repeat;
                }

                if (ObjEventOriginal.Title != ObjEventNew.Title)
                {
                    ObjEventOriginal.Title = ObjEventNew.Title;
                }

                if (ObjEventOriginal.Uri != ObjEventNew.Uri)
                {
                    ObjEventOriginal.Uri = ObjEventNew.Uri;
                }

                if (ObjEventOriginal.UserEmailList != ObjEventNew.UserEmailList)
                {
                    ObjEventOriginal.UserEmailList = ObjEventNew.UserEmailList;
                }

                if (ObjEventOriginal.Where != ObjEventNew.Where)
                {
                    ObjEventOriginal.Where = ObjEventNew.Where;
                }

                if (ObjEventOriginal.EventState != ObjEventNew.EventState)
                {
                    ObjEventOriginal.EventState = ObjEventNew.EventState;
                }

                if (ObjEventOriginal.EventUIType != ObjEventNew.EventUIType)
                {
                    ObjEventOriginal.EventUIType = ObjEventNew.EventUIType;
                }

                if (ObjEventOriginal.GoogleId != ObjEventNew.GoogleId)
                {
                    ObjEventOriginal.GoogleId = ObjEventNew.GoogleId;
                }

                if (ObjEventOriginal.Slot != ObjEventNew.Slot)
                {
                    ObjEventOriginal.Slot = ObjEventNew.Slot;
                }

                if (ObjEventOriginal.TimeZone != ObjEventNew.TimeZone)
                {
                    ObjEventOriginal.TimeZone = ObjEventNew.TimeZone;
                }

                if (ObjEventOriginal.TimeZoneName != ObjEventNew.TimeZoneName)
                {
                    ObjEventOriginal.TimeZoneName = ObjEventNew.TimeZoneName;
                }

                if (ObjEventOriginal.ZoneOffset != ObjEventNew.ZoneOffset)
                {
                    ObjEventOriginal.ZoneOffset = ObjEventNew.ZoneOffset;
                }
                #endregion
                if (ObjEventOriginal.AlarmId != ObjEventNew.AlarmId)
                {
                    ObjEventOriginal.AlarmId = ObjEventNew.AlarmId;
                }

                if (ObjEventOriginal.EventTypeId != ObjEventNew.EventTypeId)
                {
                    ObjEventOriginal.EventTypeId = ObjEventNew.EventTypeId;
                }
                return ObjEventOriginal;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return null;
            }
        }


        //append event ins cal feed
        private bool InsertEventIntoWinCal(string strEvents, string WCalFeed)
        {
            // Puts the new blocks, a newline and the closing tag in place of every END:VCALENDAR.
            // With empty strEvents, or a feed without that tag, the feed is written back
            // unchanged. The file is deleted and recreated in both cases, then cached.
            try
            {
                string strWinCalFileString = WCalFeed;
                if (!string.IsNullOrEmpty(strEvents))
                {
                    strEvents = strEvents + Environment.NewLine;
                    strEvents = strEvents + "END:VCALENDAR";
                    strWinCalFileString = strWinCalFileString.Replace("END:VCALENDAR", strEvents);

                }
                File.Delete(CommonControls.Common.FilePath);
                //Now write the updated text to Public Calendar iCS file
                using (FileStream fsCal = new FileStream(CommonControls.Common.FilePath, FileMode.Create, FileAccess.ReadWrite))
                using (StreamWriter strmwrtr = new StreamWriter(fsCal))
                {
                    strmwrtr.Write(strWinCalFileString);
                }
                objComDataFunc.strIcsFile = strWinCalFileString;
                return true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }
        }

        //Removes the event  from Cal Feed 
        private bool DeleteEventFromWinCal(List<string> lstEventsDeleted, string WCalFeed)
        {
            // Collects the distinct event blocks for the given ids. Ids that are not found, and
            // blocks already collected, are skipped. If nothing is found it returns true without
            // touching the file. A null list throws, is logged, and returns false.
            string strICSFile = WCalFeed;
            ArrayList eventsToBeDeleted = new ArrayList();
            try
            {
                string strEventToDelete = string.Empty;

                for (int eventsCount = 0; eventsCount < lstEventsDeleted.Count; eventsCount++)
                {
                    strEventToDelete = GetWinCalEventById(lstEventsDeleted[eventsCount], strICSFile);
                    if (!eventsToBeDeleted.Contains(strEventToDelete))
                    {
                        if (!string.IsNullOrEmpty(strEventToDelete))
                        {
                            eventsToBeDeleted.Add(strEventToDelete);
                        }
                    }
                }


                if (eventsToBeDeleted.Count == 0)
                {
                    return true;
                }

                foreach (string EventToDelete in eventsToBeDeleted)
                {
                    if (!string.IsNullOrEmpty(EventToDelete))
                    {
                        // Removing a block leaves the line breaks that surrounded it, because the
                        // block text ends at END:VEVENT.
                        strICSFile = strICSFile.Replace(EventToDelete, "");
                    }
                }


                File.Delete(CommonControls.Common.FilePath);
                //Now write the updated text to Public Calendar iCS file
                using (FileStream fsCal = new FileStream(CommonControls.Common.FilePath, FileMode.CreateNew, FileAccess.ReadWrite))
                using (StreamWriter strmwrtr = new StreamWriter(fsCal))
                {
                    strmwrtr.Write(strICSFile);
                }
                objComDataFunc.strIcsFile = strICSFile;

            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }
            return true;

        }
        #endregion


        #region Enumeration

        /// <summary>
        /// Declared but not referenced by this class. The members take the values 0 to 4 in order.
        /// </summary>
        public enum WCalRepeat
        {
            None,
            Daily,
            Weekly,
            Monthly,
            Yearly
        }

        /// <summary>
        /// Declared but not referenced by this class. The members take the values 0 to 5 in order.
        /// </summary>
        public enum WCalTrigger
        {
            None,
            Before15Min,
            Before30Min,
            Before1Hr,
            Before1Day,
            Before1Week
        }

        #endregion
    }

}
