#region Namespaces

using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using Google.GData.Client;
using Google.GData.Calendar;
using Google.GData.Extensions;
using BelreRio.Objects;
using BelreRio.DAL.Common;

using System.Xml;
using System.Windows.Media;
using System.Globalization;

using LorvoVan.Common;

using HPTouchSmartCalendarNamedPipe;

#endregion Namespaces

namespace BelreRio.DAL.Calendar
{
    /// <summary>
    /// Class is used for converting from EventObject to Native Calendar Format and vice versa
    /// </summary>
    public class FormatConversion
    {
        #region Private Member Variables

        /// <summary>
        /// The single shared instance, created when the type is first used. The private constructor
        /// below stops any other instance from being made, so every caller reads and writes the
        /// same boolAlreadyUTC and intMinutesToAdd fields.
        /// </summary>
        private static FormatConversion formatConversion = new FormatConversion();

        /// <summary>
        /// boolAlreadyUTC is set by ConvertToWCalEventString from its BeingUpdated argument and
        /// read by the string overload of Return_T_Date during that same call. When it is true,
        /// date and time are written unchanged. When it is false, they are converted with
        /// ToUniversalTime first. It lives on the shared instance, so Return_T_Date always sees the
        /// value set by the most recent ConvertToWCalEventString call.
        /// </summary>
        private
        #region Private Member Varibales and Methods
        bool boolAlreadyUTC;
        /// <summary>
        /// intMinutesToAdd has no access modifier, so it is private.
        /// ConvertToEventObjectFromWCalString fills it with the length in minutes taken from a
        /// DURATION property, then adds that many minutes to the start time to get the end.
        /// </summary>
        int intMinutesToAdd;
        #endregion

        #endregion Private Member Variables

        #region Constructors

        /// <summary>
        /// A private constructor, so Instance is the only way to reach this converter.
        /// </summary>
        private FormatConversion()
        { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns the same object on every call. Callers can keep the reference or fetch it again
        /// each time.
        /// </summary>
        public static FormatConversion Instance
        {
            get
            {
                return formatConversion;
            }
        }

        #endregion Properties

        /// <summary>
        /// A public field holding the CommonDataFunctions singleton. Every method below uses it for
        /// calservToken, ValidateEventObjectProperty, ConvertToDateTimeFormat, ConvertStringToDate,
        /// LoadTimeZoneName, CheckTagExists and GetNewEventId. Assigning a different helper here
        /// changes the behaviour for every caller of the shared instance.
        /// </summary>
        public CommonDataFunctions objComDataFunc = CommonDataFunctions.Instance;
        #region Public Methods

        /// <summary>
        /// Creates Feed of EventEntries for Batch Opearation
        /// </summary>
        /// <param name="EventEntries">List of EventEntry</param>
        /// <returns>AtomFeed for Batch Operation</returns>
        public AtomFeed CreateFeedBatch(List<EventEntry> EventEntries, string Operation)
        {
            // Builds one batch feed for a whole list. Each entry gets a BatchData marker for the
            // requested operation and is added in list order.
            try
            {
                // The Uri is built before the token check, so a malformed strBatchFeedUri throws,
                // is logged, and gives null even when no token exists.
                Uri uri = new Uri(CommonDataFunctions.strBatchFeedUri);
                // Without a calendar service token the feed cannot be built, so the method returns
                // null. Callers cannot tell this null apart from the null returned after a caught
                // exception.
                if (objComDataFunc.calservToken == null)
                {
                    return null;
                }
                else
                {
                    AtomFeed batchFeed = new AtomFeed(uri, objComDataFunc.calservToken);
                    foreach (EventEntry eventEntry in EventEntries)
                    {
                        // The operation text is compared case-insensitively, so "Insert" and
                        // "INSERT" both match. Any other text leaves the entry's BatchData as it
                        // was, but the entry is still added to the feed.
                        switch (Operation.ToLowerInvariant())
                        {
                            case "insert":
                                // The batch id is the entry's title text. Two entries with the
                                // same title carry the same batch id in the feed.
                                eventEntry.BatchData = new GDataBatchEntryData(eventEntry.Title.Text, GDataBatchOperationType.insert);
                                break;

                            case "update":
                                eventEntry.BatchData = new GDataBatchEntryData(eventEntry.Title.Text, GDataBatchOperationType.update);
                                break;

                            case "delete":
                                eventEntry.BatchData = new GDataBatchEntryData(eventEntry.Title.Text, GDataBatchOperationType.delete);
                                break;
                        }

                        // BatchData was set on the caller's own entry objects above, so after this
                        // call the caller's list holds entries already marked for the operation.
                        batchFeed.Entries.Add(eventEntry);
                    }
                    return batchFeed;
                }
            }

            catch (Exception ex)
            {
                // Any failure, such as an entry with a null Title, is logged and the whole feed is
                // dropped by returning null.
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        ///// <summary>
        ///// Creates Feed from EventEntry for Batch Opearation
        ///// </summary>
        ///// <param name="eveEntry">Evententry Object </param>
        ///// <returns>AtomFeed for Batch Operation</returns>
        public AtomFeed CreateFeedBatch(EventEntry eveEntry, string Operation)
        {
            // The single-entry form of the list overload above. It has the same token check, the
            // same case-insensitive operation match and the same title-based batch id, and
            // produces a feed with exactly one entry.
            try
            {
                Uri uri = new Uri(CommonDataFunctions.strBatchFeedUri);
                // A missing calservToken means no feed can be built, so the result is null, as in
                // the list overload.
                if (objComDataFunc.calservToken == null)
                {
                    return null;
                }
                else
                {
                    AtomFeed batchFeed = new AtomFeed(uri, objComDataFunc.calservToken);
                    // An unknown operation name leaves BatchData untouched but still adds the
                    // entry.
                    switch (Operation.ToLowerInvariant())
                    {
                        case "insert":
                            eveEntry.BatchData = new GDataBatchEntryData(eveEntry.Title.Text, GDataBatchOperationType.insert);
                            break;

                        case "update":
                            eveEntry.BatchData = new GDataBatchEntryData(eveEntry.Title.Text, GDataBatchOperationType.update);
                            break;

                        case "delete":
                            eveEntry.BatchData = new GDataBatchEntryData(eveEntry.Title.Text, GDataBatchOperationType.delete);
                            break;
                    }

                    // The entry passed in is the one added, with its BatchData already set for the
                    // caller.
                    batchFeed.Entries.Add(eveEntry);

                    return batchFeed;
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged and turn into a null feed.
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        ///// <summary>
        ///// Converts List of EventObject to List of EventEntry
        ///// </summary>
        ///// <param name="lstEventObjects">List of EventObject</param>
        ///// <param name="Operation">Feed Operation</param>
        ///// <returns>List of EventEntry</returns>
        public List<EventEntry> ConvertToEventEntryList(List<EventObject> lstEventObjects, string Operation)
        {
            // Converts each object with ConvertToEventEntery, passing the same operation name to
            // every one, and keeps the input order.
            try
            {
                // A null or empty input list returns null here, not an empty list.
                // ConvertToEventObjectList returns an empty list for the same input, so callers of
                // the two must handle different empty results.
                if (lstEventObjects != null && lstEventObjects.Count > 0)
                {
                    List<EventEntry> eventEntryList = new List<EventEntry>();
                    // This first EventEntry is replaced on the first loop pass. It only gives the
                    // variable a starting value.
                    EventEntry eveEntry = new EventEntry();

                    for (int i = 0; i < lstEventObjects.Count; i++)
                    {
                        // Each object is converted on its own. An exception inside
                        // ConvertToEventEntery is logged there and a partly filled entry still
                        // comes back.
                        eveEntry = ConvertToEventEntery(lstEventObjects[i], Operation);
                        if (eveEntry != null)
                        {
                            eventEntryList.Add(eveEntry);
                        }
                    }
                    return eventEntryList;
                }
                else
                {
                    return null;
                }
            }

            catch (Exception ex)
            {
                // An exception here, outside the per-item conversion, loses the whole list and
                // returns null.
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        ///// <summary>
        ///// Converts List of AtomEntry to List of EventObject
        ///// </summary>
        ///// <param name="lstAtomEvents">List of AtomEntry</param>
        ///// <returns>List of EventObject</returns>
        public List<EventObject> ConvertToEventObjectList(List<AtomEntry> lstAtomEvents)
        {
            // Turns feed entries back into EventObjects. Anything that is not an EventEntry, or
            // that fails to convert, is skipped, so the result can be shorter than the input.
            try
            {
                // The result list is created first, so a null or empty input gives an empty list
                // rather than null.
                List<EventObject> lstEventObject = new List<EventObject>();
                if (lstAtomEvents != null && lstAtomEvents.Count > 0)
                {
                    EventObject eveObject = new EventObject();
                    EventEntry eveEntry = new EventEntry();

                    for (int i = 0; i < lstAtomEvents.Count; i++)
                    {
                        // The `as` cast returns null for any AtomEntry that is not an EventEntry,
                        // and the check below skips it without logging.
                        eveEntry = lstAtomEvents[i] as EventEntry;
                        if (eveEntry != null)
                        {
                            // ConvertToEventObject returns null when an exception is caught, for
                            // example when an extended property holds a non-numeric event type id.
                            // Those entries are dropped.
                            eveObject = ConvertToEventObject(eveEntry);
                            if (eveObject != null)
                            {
                                lstEventObject.Add(eveObject);
                            }
                        }
                    }
                }
                return lstEventObject;
            }

            catch (Exception ex)
            {
                // Only an exception outside the per-entry conversion reaches here, and it discards
                // the whole result by returning null.
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        ///// <summary>
        ///// Converts EventObject to EventEntry
        ///// </summary>
        ///// <param name="lstEventObjects">EventObject</param>
        ///// <param name="Operation">Feed Operation</param>
        ///// <returns>EventEntry</returns>
        public EventEntry ConvertToEventEntery(EventObject eveObject, string Operation)
        {
            // The entry is created before the try, so the method returns an entry in every case. A
            // null eveObject gives an empty EventEntry, and an exception part way through gives
            // the fields filled so far.
            EventEntry _eveEntry = new EventEntry();

            try
            {
                if (eveObject != null)
                {
                    // Title and Description are copied unchanged. Null values are passed through
                    // to the GData objects as they are.
                    _eveEntry.Title.Text = eveObject.Title;
                    _eveEntry.Content.Content = eveObject.Description;
                    // A recurring event carries its times only inside the recurrence text built by
                    // EventObjectToGoogleRecurrenceString, so Times is left empty on that path.
                    if (eveObject.IsRecurring)
                    {
                        String strGoogleRecurrenceString = EventObjectToGoogleRecurrenceString(eveObject);

                        // The recurrence text goes into the Recurrence extension's Value.
                        // ConvertToEventObject later splits that same Value on CRLF to read it
                        // back.
                        Google.GData.Extensions.Recurrence recurrence = new Google.GData.Extensions.Recurrence();
                        recurrence.Value = strGoogleRecurrenceString;

                        _eveEntry.Recurrence = recurrence;
                    }

                    else
                    {
                        Google.GData.Extensions.When when = new Google.GData.Extensions.When();

                        // An all-day event whose end lies exactly one whole-day count after the
                        // start's midnight is sent with both ends cut to midnight. Example:
                        // Date_From day D 09:00 and Date_To day D+1 09:00 give Subtract(D 00:00) =
                        // 1 day 9 hours, whose Days is 1, so the When runs from D 00:00 to D+1
                        // 00:00. Any other all-day span, and every timed event, keeps its exact
                        // values.
                        if (eveObject.IsAllDay == true)
                        {
                            if (eveObject.Date_To.Subtract(eveObject.Date_From.Date).Days == 1)
                            {
                                when = new Google.GData.Extensions.When(eveObject.Date_From.Date, eveObject.Date_To.Date, eveObject.IsAllDay);
                            }

                            else
                            {
                                when = new Google.GData.Extensions.When(eveObject.Date_From, eveObject.Date_To, eveObject.IsAllDay);
                            }
                        }

                        else
                        {
                            when = new Google.GData.Extensions.When(eveObject.Date_From, eveObject.Date_To, eveObject.IsAllDay);
                        }

                        // Exactly one When is added for a non-recurring event.
                        // ConvertToEventObject reads Times[0] back.
                        _eveEntry.Times.Add(when);
                    }

                    // A reminder is added only when ValidateEventObjectProperty accepts the stored
                    // name. The name becomes minutes through ConvertToReminderMinutes, so Hours_1
                    // gives 60 and Days_1 gives 1440, while a name that table does not list gives
                    // -64.
                    if (objComDataFunc.ValidateEventObjectProperty(eveObject.Reminder))
                    {
                        Reminder rem = new Google.GData.Extensions.Reminder();
                        // The reminder method is always alert. No other GData reminder method is
                        // produced here.
                        rem.Method = Google.GData.Extensions.Reminder.ReminderMethod.alert;
                        rem.Minutes = ConvertToReminderMinutes(eveObject.Reminder);
                        _eveEntry.Reminder = rem;
                    }

                    // A Where element is added for every non-null object, even when Where is
                    // empty. The readers in this class then see a location, though possibly an
                    // empty one, and substitute "Anonymous Location" for empty text.
                    Where eventLocation = new Where();
                    eventLocation.ValueString = eveObject.Where;
                    _eveEntry.Locations.Add(eventLocation);

                    // EditUri is attached only for an update, only when Updated differs from the
                    // current calendar's MinSupportedDateTime, and only when Uri passes
                    // validation. Inserts and deletes never carry it from here.
                    if (Operation.ToLowerInvariant() == "update" && eveObject.Updated != System.Globalization.CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime && objComDataFunc.ValidateEventObjectProperty(eveObject.Uri))
                    {
                        _eveEntry.EditUri = new AtomUri(eveObject.Uri);
                    }

                    if (Operation.ToLowerInvariant() == "update" && objComDataFunc.ValidateEventObjectProperty(eveObject.GoogleId))
                    {
                        _eveEntry.Id = new AtomId(eveObject.Uri);
                    }

                    // Attendees come from the semicolon-separated UserEmailList. The other
                    // converters in this class write the literal "None" when there are no
                    // addresses, and that value is filtered out below.
                    if (!string.IsNullOrEmpty(eveObject.UserEmailList))
                    {
                        // One AttendeeStatus object and one AttendeeType object are created and
                        // shared by every participant added in the loop. All attendees are
                        // therefore sent as accepted and required.
                        Who.AttendeeStatus attendee_status = new Google.GData.Extensions.Who.AttendeeStatus();
                        attendee_status.Value = "http://schemas.google.com/g/2005#event.accepted";
                        Who.AttendeeType attendee_type = new Google.GData.Extensions.Who.AttendeeType();
                        attendee_type.Value = "http://schemas.google.com/g/2005#event.required";

                        // Split keeps empty pieces. Example: "first;None;;second" splits into four
                        // pieces, and the check below keeps only "first" and "second".
                        string[] strArrUserEmail = eveObject.UserEmailList.Split(';');
                        foreach (string email in strArrUserEmail)
                        {
                            // The "None" placeholder and empty pieces are skipped. Every other
                            // piece becomes a Who whose value text and Email are both the piece
                            // itself.
                            if (email != "None" && !String.IsNullOrEmpty(email))
                            {
                                Who newParticipant = new Google.GData.Extensions.Who();
                                newParticipant.ValueString = email;
                                newParticipant.Email = email;
                                newParticipant.Attendee_Status = attendee_status;
                                newParticipant.Attendee_Type = attendee_type;
                                newParticipant.Rel = "http://schemas.google.com/g/2005#event.attendee";
                                _eveEntry.Participants.Add(newParticipant);
                            }
                        }
                    }

                    {
                        // These extended properties carry the application's own identity and sync
                        // state with the Google entry. ConvertToEventObject matches these same
                        // names, and the short names it also accepts, to restore Id,
                        // VistaCalendarId, EventTypeId, the sync flags, AlarmId and the attachment
                        // list.
                        ExtendedProperty eveExtProperty = new ExtendedProperty();
                        eveExtProperty.Name = "X-HP-EventId";
                        eveExtProperty.Value = eveObject.Id;
                        _eveEntry.ExtensionElements.Add(eveExtProperty);

                        eveExtProperty = new ExtendedProperty();
                        eveExtProperty.Name = "X-IXVEVO-EventState";
                        // Enum and bool values are stored through ToString, so the text holds
                        // names such as the EventStates member name or "True" and "False". No
                        // reader in this class has a case for the event state property.
                        eveExtProperty.Value = eveObject.EventState.ToString();
                        _eveEntry.ExtensionElements.Add(eveExtProperty);

                        eveExtProperty = new ExtendedProperty();
                        eveExtProperty.Name = "X-IXVEVO-VistaCalendarId";
                        eveExtProperty.Value = eveObject.VistaCalendarId;
                        _eveEntry.ExtensionElements.Add(eveExtProperty);

                        eveExtProperty = new ExtendedProperty();
                        eveExtProperty.Name = "X-IXVEVO-EventTypeId";
                        eveExtProperty.Value = eveObject.EventTypeId.ToString();
                        _eveEntry.ExtensionElements.Add(eveExtProperty);

                        eveExtProperty = new ExtendedProperty();
                        eveExtProperty.Name = "X-IXVEVO-SyncToGCalNeeded";
                        eveExtProperty.Value = eveObject.SyncToGCalNeeded.ToString();
                        _eveEntry.ExtensionElements.Add(eveExtProperty);

                        eveExtProperty = new ExtendedProperty();
                        eveExtProperty.Name = "X-IXVEVO-SyncToWinCalNeeded";
                        eveExtProperty.Value = eveObject.SyncToWinCalNeeded.ToString();
                        _eveEntry.ExtensionElements.Add(eveExtProperty);

                        eveExtProperty = new ExtendedProperty();
                        eveExtProperty.Name = "X-IXVEVO-SyncToAppCalNeeded";
                        eveExtProperty.Value = eveObject.SyncToAppCalNeeded.ToString();
                        _eveEntry.ExtensionElements.Add(eveExtProperty);

                        // AlarmId and the attachment list are written only when non-empty. When
                        // they are absent, ConvertToEventObject keeps its defaults: AlarmId stays
                        // equal to the Id, and UserEmailListWithAttachment is left unset.
                        if (!string.IsNullOrEmpty(eveObject.AlarmId))
                        {
                            eveExtProperty = new ExtendedProperty();
                            eveExtProperty.Name = "X-IXVEVO-AlarmId";
                            eveExtProperty.Value = eveObject.AlarmId;
                            _eveEntry.ExtensionElements.Add(eveExtProperty);
                        }

                        if (!string.IsNullOrEmpty(eveObject.UserEmailListWithAttachment))
                        {
                            eveExtProperty = new ExtendedProperty();
                            eveExtProperty.Name = "X-IXVEVO-EmailsWithAttachment";
                            eveExtProperty.Value = eveObject.UserEmailListWithAttachment;
                            _eveEntry.ExtensionElements.Add(eveExtProperty);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // The exception is logged and the partly built entry is still returned below, so
                // the caller gets an entry that may be missing later fields such as extended
                // properties.
                ExceptionLogger.AppendToLog(ex);
            }

            // Always a non-null EventEntry, even for null input.
            return _eveEntry;
        }

        ///// <summary>
        ///// Converts EventEntry to EventObject
        ///// </summary>
        ///// <param name="eveEntry"> eventEntry</param>
        ///// <returns>EventObject</returns>
        public EventObject ConvertToEventObject(EventEntry eveEntry)
        {
            // Rebuilds an EventObject from a Google entry in several stages. First come title,
            // description and times, either from the recurrence text or from the first When. Then
            // the UI type, reminder, location, ids and defaults are set, and extended properties
            // override those defaults. Last, a store lookup may replace everything when a
            // recurring event spans too long.
            try
            {
                // boolNeedtoCreateNewEvent is raised only when the recurrence is dropped because
                // the event's own length reaches one repeat period. The block near the end then
                // tries to substitute the stored copy of the event.
                EventObject objEvent = new EventObject();
                bool boolNeedtoCreateNewEvent = false;

                // A null entry skips every step and returns this freshly constructed, unfilled
                // EventObject, not null.
                if (eveEntry != null)
                {
                    // An empty or missing title becomes "New Appointment". An empty description
                    // becomes "None". Content itself is expected to be non-null.
                    if (eveEntry.Title != null && !string.IsNullOrEmpty(eveEntry.Title.Text))
                    {
                        objEvent.Title = eveEntry.Title.Text;
                    }
                    else
                    {
                        objEvent.Title = "New Appointment";
                    }

                    if (!string.IsNullOrEmpty(eveEntry.Content.Content))
                    {
                        objEvent.Description = eveEntry.Content.Content;
                    }
                    else
                    {
                        objEvent.Description = "None";
                    }

                    Google.GData.Extensions.When when = new Google.GData.Extensions.When();

                    // The presence of recurrence text decides the path. Recurring entries are
                    // parsed from the iCalendar-style lines, and all other entries take Times[0].
                    if (eveEntry.Recurrence != null && !string.IsNullOrEmpty(eveEntry.Recurrence.ToString()))
                    {

                        objEvent.IsRecurring = true;
                        // Lines are split on CRLF and blank lines are discarded. A line without a
                        // colon counts as a continuation of the previous property, which is how
                        // folded values are put back together below.
                        string[] strArrRecurrences = eveEntry.Recurrence.Value.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        string strTagName = string.Empty;
                        string strDateTime = string.Empty;
                        string strDTSTART = string.Empty;
                        string strDTEND = string.Empty;
                        string strRepeat = string.Empty;
                        string strUntil = string.Empty;
                        string strInterval = string.Empty;
                        string strBYDAY = string.Empty;
                        string strStartTimeZone = string.Empty;
                        string strEndTimeZone = string.Empty;
                        string strByMonthDay = string.Empty;
                        bool boolIsDaylightSaving = false;
                        string[] arrValues = new string[0];

                        // Each line that contains a colon starts a new property. The tag is the
                        // text before the first colon and the value is the rest.
                        for (int i = 0; i < strArrRecurrences.Length; i++)
                        {
                            string strRecurrence = strArrRecurrences[i].ToString();
                            strTagName = string.Empty;
                            strDateTime = string.Empty;

                            if (strRecurrence.Contains(":"))
                            {
                                // When the value itself contains colons, the parts are joined back
                                // with ':'. Example: "DTSTART;TZID=Z:V1:V2" splits into three
                                // parts, giving the tag "DTSTART;TZID=Z" and the value "V1:V2".
                                arrValues = strRecurrence.Split(':');
                                strTagName = arrValues[0];
                                strDateTime = arrValues[1];

                                if (arrValues.Length > 2)
                                {
                                    strDateTime = string.Empty;

                                    for (int temp = 1; temp < arrValues.Length; temp++)
                                    {
                                        strDateTime += arrValues[temp].ToString();
                                        if (temp < arrValues.Length - 1)
                                            strDateTime += ":";
                                    }
                                }

                                int j;
                                // Following lines with no colon are appended to the value with any
                                // CR removed. Example: "RRULE:FREQ=WEEK" followed by "LY;BYDAY=MO"
                                // gives the value "FREQ=WEEKLY;BYDAY=MO".
                                for (j = i + 1; j < strArrRecurrences.Length; j++)
                                {
                                    if (!(strArrRecurrences[j].ToString().Contains(":")) && !string.IsNullOrEmpty(strArrRecurrences[j].ToString()))
                                    {
                                        strDateTime = strDateTime + strArrRecurrences[j].ToString().Replace("\r", "");
                                    }

                                    else
                                    {
                                        break;
                                    }
                                }

                                // The loop index moves past the continuation lines just consumed.
                                // With one continuation line, j ends at i+2, so i becomes i+1 and
                                // the outer loop's i++ goes on to the next real property.
                                if (j != i + 1)
                                    i = j - 1;

                                // Tags are tested with Contains and the first matching branch
                                // wins. "DTSTART;TZID=..." and "DTSTART;VALUE=DATE" therefore both
                                // land in strDTSTART.
                                if (strTagName.Contains("DTSTART"))
                                {
                                    strDTSTART = strDateTime;
                                }
                                else if (strTagName.Contains("DTEND"))
                                {
                                    strDTEND = strDateTime;
                                }
                                else if (strTagName.Contains("RRULE"))
                                {
                                    // The RRULE value is split into NAME=VALUE parts on ';', and
                                    // each part is split on '='. Only the FREQ value is used
                                    // further on, when it is mapped to the Repeat enum through
                                    // GetEventRepetition.
                                    string[] arrValue = strDateTime.Split(';');
                                    string strRepeatTag = string.Empty;
                                    string strRepeatDate = string.Empty;
                                    foreach (string value in arrValue)
                                    {
                                        if (value.Contains("="))
                                        {
                                            strRepeatTag = value.Split('=')[0];
                                            strRepeatDate = value.Split('=')[1];
                                            if (strRepeatTag.Contains("FREQ"))
                                            {
                                                strRepeat = strRepeatDate;
                                            }
                                            else if (strRepeatTag.Contains("UNTIL"))
                                            {
                                                strUntil = strRepeatDate;
                                            }
                                            else if (strRepeatTag.Contains("INTERVAL"))
                                            {
                                                strInterval = strRepeatDate;
                                            }
                                            else if (strRepeatTag.Contains("BYDAY"))
                                            {
                                                // Only the last two characters of a BYDAY value are
                                                // kept, so "1SU" becomes "SU" and "MO" stays "MO".
                                                // That is the two-letter form GetWeekDayFullName
                                                // expects.
                                                strBYDAY = strRepeatDate.Substring(strRepeatDate.Length - 2);
                                            }
                                            else if (strRepeatTag.Contains("WKST"))
                                            {
                                                strBYDAY = strRepeatDate.Substring(strRepeatDate.Length - 2);
                                            }
                                            else if (strRepeatTag.Contains("BYMONTHDAY"))
                                            {
                                                // Negative month days lose their sign, so "-15"
                                                // becomes "15". A non-numeric value throws, and the
                                                // whole entry converts to null.
                                                strByMonthDay = Convert.ToString(Math.Abs(Convert.ToInt32(strRepeatDate)));
                                            }
                                        }
                                    }
                                }

                                else if (strDateTime.Contains("DAYLIGHT"))
                                {
                                    // This test looks at the value, not the tag, so the
                                    // "BEGIN:DAYLIGHT" line written by
                                    // EventObjectToGoogleRecurrenceString sets the flag. Later,
                                    // the flag makes the event's times use TZOFFSETTO instead of
                                    // TZOFFSETFROM.
                                    boolIsDaylightSaving = true;
                                }

                                else if (strTagName.Contains("TZOFFSETFROM"))
                                {
                                    // Offsets arrive as sign plus digits, for example "+0530" or
                                    // "-0500", and are parsed into TimeSpans below.
                                    strStartTimeZone = strDateTime;
                                }
                                else if (strTagName.Contains("TZOFFSETTO"))
                                {
                                    strEndTimeZone = strDateTime;
                                    // Parsing stops at the first TZOFFSETTO. In the layout
                                    // EventObjectToGoogleRecurrenceString writes, this comes
                                    // before the DTSTART lines inside the DAYLIGHT and STANDARD
                                    // sub-blocks, so those lines never overwrite the event's own
                                    // strDTSTART.
                                    break;
                                }
                            }
                        }

                        // Both ends are parsed by the helper from the raw values, either
                        // "yyyyMMdd" or a value containing 'T'. They are shifted into local time
                        // further down.
                        objEvent.Date_From = objComDataFunc.ConvertToDateTimeFormat(strDTSTART);
                        objEvent.Date_To = objComDataFunc.ConvertToDateTimeFormat(strDTEND);

                        TimeSpan timespanStartZone = new TimeSpan();
                        TimeSpan timespanEndZone = new TimeSpan();

                        // Hours come from characters 1-2 and minutes from characters 3-4, and a
                        // leading '-' negates the result. Example: "-0530" gives 05:30, negated to
                        // -05:30. A string shorter than five characters leaves a zero span, but
                        // the sign test still runs.
                        if (!string.IsNullOrEmpty(strStartTimeZone))
                        {
                            if (strStartTimeZone.Length >= 5)
                            {
                                timespanStartZone = new TimeSpan(Convert.ToInt32(strStartTimeZone.Substring(1, 2)), Convert.ToInt32(strStartTimeZone.Substring(3, 2)), 0);
                            }
                            if (strStartTimeZone.Substring(0, 1) == "-")
                                timespanStartZone = timespanStartZone.Negate();
                        }

                        if (!string.IsNullOrEmpty(strEndTimeZone))
                        {
                            // When both offsets are the same text, the start span is reused
                            // instead of being parsed again.
                            if (strStartTimeZone == strEndTimeZone)
                            {
                                timespanEndZone = timespanStartZone;
                            }
                            else
                            {
                                if (strEndTimeZone.Length >= 5)
                                {
                                    timespanEndZone = new TimeSpan(Convert.ToInt32(strEndTimeZone.Substring(1, 2)), Convert.ToInt32(strEndTimeZone.Substring(3, 2)), 0);
                                }
                                if (strEndTimeZone.Substring(0, 1) == "-")
                                    timespanEndZone = timespanEndZone.Negate();
                            }
                        }

                        // Cached time zone data is cleared so that TimeZoneInfo.Local reflects the
                        // machine's current zone settings and not a value cached earlier in the
                        // process.
                        TimeZoneInfo.ClearCachedData();
                        TimeZoneInfo tzi = TimeZoneInfo.Local;

                        TimeSpan timespanLocalZone = new TimeSpan();
                        // When Date_From falls in local daylight time, the local offset includes
                        // daylight time through GetUtcOffset. Otherwise the base offset is used.
                        if (tzi.IsDaylightSavingTime(objEvent.Date_From))
                        {
                            timespanLocalZone = tzi.GetUtcOffset(objEvent.Date_From);
                        }
                        else
                        {
                            timespanLocalZone = tzi.BaseUtcOffset;
                        }

                        // Only timed values, those containing 'T', are shifted. Date-only values
                        // for all-day events keep their parsed dates.
                        if (strDTSTART.Contains("T"))
                        {
                            // Shift = local offset minus source offset. Example: local +05:30 with
                            // TZOFFSETTO "+0100" during daylight time gives 05:30 - 01:00 = 04:30
                            // added to both ends.
                            if (boolIsDaylightSaving && (tzi.IsDaylightSavingTime(objEvent.Date_From)))
                            {
                                objEvent.Date_From = objEvent.Date_From.Add(timespanLocalZone.Add(timespanEndZone.Negate()));
                                objEvent.Date_To = objEvent.Date_To.Add(timespanLocalZone.Add(timespanEndZone.Negate()));

                            }

                            else
                            {
                                // The standard-time case uses TZOFFSETFROM. Example: local +05:30
                                // and "-0500" give 05:30 + 05:00 = 10:30, so a source time of
                                // 09:00 becomes 19:30.
                                objEvent.Date_From = objEvent.Date_From.Add(timespanLocalZone.Add(timespanStartZone.Negate()));
                                objEvent.Date_To = objEvent.Date_To.Add(timespanLocalZone.Add(timespanStartZone.Negate()));

                            }
                        }
                            // Time strings are taken after the shift and use the current culture's
                            // short time pattern, unlike the "HH:mm" used by the XML readers.
                            objEvent.Time_From = objEvent.Date_From.ToShortTimeString();
                            objEvent.Time_To = objEvent.Date_To.ToShortTimeString();
                        
                        // An empty or unrecognised FREQ maps to NONE.
                        objEvent.Repeat = GetEventRepetition(strRepeat);

                        // A date-only DTSTART marks the event as all-day, matching the VALUE=DATE
                        // form the writer produces.
                        if (strDTSTART.Contains("T"))
                        {
                            objEvent.IsAllDay = false;
                        }
                        else
                        {
                            objEvent.IsAllDay = true;

                            if ((objEvent.Date_To.Date - objEvent.Date_From.Date).Days > 1)
                            {
                                objEvent.Date_To.AddDays(-1);
                            }
                        }

                        // When the event's own length is at least one repeat period, the
                        // recurrence is dropped and the event is flagged for replacement below.
                        // Example: a WEEKLY event spanning 7 days is dropped if it is timed. It is
                        // kept if it is all-day, because 7 equals the range. A DAILY all-day event
                        // from D to D+1 also stays recurring.
                        if (objEvent.Repeat != EventObject.Repetition.NONE)
                        {
                            if ((objEvent.Date_To.Date - objEvent.Date_From.Date).Days >= RepeatDaysRange(objEvent.Repeat, objEvent.Date_From.Month, objEvent.Date_From.Year))
                            {
                                if (!objEvent.IsAllDay || ((objEvent.Date_To.Date - objEvent.Date_From.Date).Days != RepeatDaysRange(objEvent.Repeat, objEvent.Date_From.Month, objEvent.Date_From.Year)))
                                {
                                    objEvent.IsRecurring = false;
                                    boolNeedtoCreateNewEvent = true;
                                    objEvent.Repeat = EventObject.Repetition.NONE;
                                }
                            }
                        }
                    }

                    else
                    {
                        // Non-recurring entries read only their first When. Any further When
                        // elements are ignored.
                        objEvent.IsRecurring = false;
                        objEvent.Repeat = EventObject.Repetition.NONE;

                        if (eveEntry.Times[0] != null)
                        {
                            when = eveEntry.Times[0];

                            // Start and end come straight from the When, with no shift for time
                            // zones. Time_From and Time_To use the culture's short time pattern.
                            objEvent.Date_From = when.StartTime;
                            objEvent.Time_From = objEvent.Date_From.ToShortTimeString();

                            objEvent.Date_To = when.EndTime;
                            objEvent.Time_To = objEvent.Date_To.ToShortTimeString();

                            objEvent.IsAllDay = when.AllDay;
                        }

                        else
                            return null;

                    }

                    // All-day spans under one day are lengthened, and the test runs twice.
                    // Example: a same-date span of 0 days becomes 1 after the first test. An end
                    // one day before the start, a span of -1, needs both additions to reach 1.
                    if (objEvent.IsAllDay)
                    {
                        if ((objEvent.Date_To.Date - objEvent.Date_From.Date).Days < 1)
                        {
                            objEvent.Date_To = objEvent.Date_To.AddDays(1);
                        }

                        if ((objEvent.Date_To.Date - objEvent.Date_From.Date).Days < 1)
                        {
                            objEvent.Date_To = objEvent.Date_To.AddDays(1);
                        }
                    }

                    // UI type rules: all-day gives AllDayEvent. A timed event ending exactly at
                    // 00:00 on the following day gives SingleDayEvent, so 22:00 to 00:00 is
                    // single-day but 22:00 to 01:00 is multi-day. Any other timed event ending on
                    // a later date gives MUltiDayEvent. A timed event ending on the same date
                    // gives SingleDayEvent.
                    if (objEvent.IsAllDay)
                    {
                        objEvent.EventUIType = EventObject.EventUITypes.AllDayEvent;
                    }
                    else
                    {
                        if (objEvent.Date_To.Date > objEvent.Date_From.Date)
                        {
                            if ((objEvent.Date_To.Date - objEvent.Date_From.Date).Days == 1 && objEvent.Date_To.ToString("HHmm") == "0000")
                            {
                                objEvent.EventUIType = EventObject.EventUITypes.SingleDayEvent;
                            }
                            else
                            {
                                objEvent.EventUIType = EventObject.EventUITypes.MUltiDayEvent;
                            }
                        }

                        else
                        {
                            objEvent.EventUIType = EventObject.EventUITypes.SingleDayEvent;
                        }
                    }

                    // A GData reminder is turned into a phrase such as "1 day before", then mapped
                    // through GetEventReminder. Only the phrases that method lists survive.
                    // Everything else, including "2 days before" and "45 minutes before", becomes
                    // None.
                    Google.GData.Extensions.Reminder rem = eveEntry.Reminder;
                    if (rem != null)
                    {
                        string strReminderBefore = string.Empty;
                        // Day-sized reminders take priority. Example: Minutes 10080 gives
                        // 10080/1440 = 7, which becomes "1 week before" and then Weeks_1. Minutes
                        // 2880 gives "2 days before", which GetEventReminder maps to None.
                        if (rem.Days != 0 || rem.Minutes >= 1440)
                        {
                            if (rem.Minutes >= 1440)
                            {
                                strReminderBefore = Convert.ToString(rem.Minutes / 1440);
                            }
                            else
                            {
                                strReminderBefore = rem.Days.ToString();
                            }

                            if (Convert.ToInt32(strReminderBefore) == 7)
                            {
                                strReminderBefore = "1 week before";
                            }

                            else if (strReminderBefore == "1")
                            {
                                strReminderBefore = strReminderBefore + " day before";
                            }

                            else
                            {
                                strReminderBefore = strReminderBefore + " days before";
                            }
                        }

                        else if (rem.Hours != 0 || rem.Minutes > 59)
                        {
                            // Hour-sized reminders use integer division. Example: 90 minutes gives
                            // 90/60 = 1, then "1 hour before", then Hours_1. 150 minutes gives "2
                            // hours before".
                            if (rem.Minutes > 59)
                            {
                                strReminderBefore = Convert.ToString(rem.Minutes / 60);
                            }
                            else
                            {
                                strReminderBefore = (rem.Hours).ToString();
                            }

                            if (strReminderBefore == "1")
                            {
                                strReminderBefore = strReminderBefore + " hour before";
                            }

                            else
                            {
                                strReminderBefore = strReminderBefore + " hours before";
                            }
                        }

                        else if (eveEntry.Reminder.Minutes != 0)
                        {
                            // A reminder whose Days, Hours and Minutes are all zero leaves the
                            // phrase empty, and an empty phrase maps to None.
                            strReminderBefore = (rem.Minutes).ToString() + " minutes before";
                        }

                        objEvent.Reminder = GetEventReminder(strReminderBefore).ToString();
                    }

                    else
                    {
                        // With no reminder element at all, the stored value is the name of the
                        // None member.
                        objEvent.Reminder = EventObject.ReminderBefore.None.ToString();
                    }

                    // Only the first location is read. An empty location becomes "Anonymous
                    // Location", which ConvertToWCalEventString recognises and leaves out of its
                    // LOCATION line.
                    if (eveEntry.Locations != null && !string.IsNullOrEmpty(eveEntry.Locations[0].ValueString))
                    {
                        objEvent.Where = eveEntry.Locations[0].ValueString;
                    }

                    else
                    {
                        objEvent.Where = "Anonymous Location";
                    }

                    DateTime dtUpdated = eveEntry.Updated;
                    objEvent.Updated = eveEntry.Updated;

                    DateTime dtPublished = eveEntry.Published;
                    objEvent.Published = eveEntry.Published;

                    // The entry's edit link is kept as Uri, or "None" when there is none.
                    // ConvertToEventEntery puts it back as EditUri on updates when Uri passes
                    // ValidateEventObjectProperty.
                    if (eveEntry.EditUri != null)
                    {
                        objEvent.Uri = eveEntry.EditUri.Content;
                    }

                    else
                    {
                        objEvent.Uri = "None";
                    }

                    // GoogleId is taken from EventId whenever the entry's Id has a Uri, and is
                    // "None" otherwise.
                    if (eveEntry.Id.Uri != null)
                    {
                        objEvent.GoogleId = eveEntry.EventId;
                    }

                    else
                    {
                        objEvent.GoogleId = "None";
                    }

                    // These are defaults for an entry the application did not create. They include
                    // a fresh id, the NewEvent state, sync flags that ask only for a Windows
                    // Calendar sync, a white colour and an AlarmId equal to the new Id. Extended
                    // properties read below override the id, type, alarm and attachment values.
                    objEvent.Id = objComDataFunc.GetNewEventId();
                    objEvent.EventState = EventObject.EventStates.NewEvent;
                    objEvent.VistaCalendarId = "None";
                    objEvent.EventType = "Event";
                    objEvent.EventTypeId = 7;
                    objEvent.SyncToGCalNeeded = false;
                    objEvent.SyncToWinCalNeeded = true;
                    objEvent.SyncToAppCalNeeded = false;
                    // ColorConverter turns the name "white" into the WPF colour, then it is
                    // unboxed to Color.
                    objEvent.EventColor = (Color)ColorConverter.ConvertFromString("white");
                    objEvent.AlarmId = objEvent.Id;

                    //check if any secondary properties are available or not
                    ExtendedProperty eveExtProperty = new ExtendedProperty();
                    // Only elements whose runtime type is exactly ExtendedProperty are read. Both
                    // the short names and the X- prefixed names written by ConvertToEventEntery
                    // are accepted for each field.
                    for (int i = 0; i < eveEntry.ExtensionElements.Count; i++)
                    {
                        if (eveEntry.ExtensionElements[i].GetType().Equals(eveExtProperty.GetType()))
                        {
                            eveExtProperty = eveEntry.ExtensionElements[i] as ExtendedProperty;
                            switch (eveExtProperty.Name)
                            {
                                case "EventId":
                                case "X-HP-EventId":
                                    // A valid stored id replaces the generated one and marks the
                                    // event as SavedEvent. AlarmId still holds the generated id
                                    // unless an AlarmId property follows.
                                    if (objComDataFunc.ValidateEventObjectProperty(eveExtProperty.Value))
                                    {
                                        objEvent.Id = eveExtProperty.Value;
                                        objEvent.EventState = EventObject.EventStates.SavedEvent;
                                    }
                                    break;

                                case "VistaCalendarId":
                                case "X-IXVEVO-VistaCalendarId":
                                    objEvent.VistaCalendarId = objComDataFunc.ValidateEventObjectProperty(eveExtProperty.Value) ? eveExtProperty.Value : "None";
                                    break;

                                case "EventTypeId":
                                case "X-IXVEVO-EventTypeId":
                                    // Convert.ToInt64 throws on non-numeric text. The catch below
                                    // then makes the whole entry convert to null.
                                    objEvent.EventTypeId = Convert.ToInt64(eveExtProperty.Value);
                                    break;

                                case "GSynchNeeded":
                                case "X-IXVEVO-SyncToGCalNeeded":
                                    // The stored text is not read. The flag is set to the same
                                    // fixed value as the default above, so only the property's
                                    // presence reaches this line.
                                    objEvent.SyncToGCalNeeded = false;
                                    break;

                                case "WSynchNeeded":
                                case "X-IXVEVO-SyncToWinCalNeeded":
                                    objEvent.SyncToWinCalNeeded = true;
                                    break;

                                case "ASynchNeeded":
                                case "X-IXVEVO-SyncToAppCalNeeded":
                                    objEvent.SyncToAppCalNeeded = false;
                                    break;

                                case "AlarmId":
                                case "X-IXVEVO-AlarmId":
                                    objEvent.AlarmId = eveExtProperty.Value;
                                    break;

                                case "EmailsWithAttachment":
                                case "X-IXVEVO-EmailsWithAttachment":
                                    // An empty attachment property is stored as "None", matching
                                    // the placeholder used for UserEmailList.
                                    if (!string.IsNullOrEmpty(eveExtProperty.Value))
                                    {
                                        objEvent.UserEmailListWithAttachment = eveExtProperty.Value;
                                    }

                                    else
                                    {
                                        objEvent.UserEmailListWithAttachment = "None";
                                    }
                                    break;
                            }
                        }
                    }

                    if (boolNeedtoCreateNewEvent) // Resetting the repetition to none so that it is treated as a single day event
                    {
                        // The stored copy is looked up by Id, which only matches when the Id came
                        // from an extended property that names a stored event. When found, its
                        // clone replaces everything gathered from the Google entry so far.
                        EventObject objNewEvent = AppInteraction.Instance.GetEventById(objEvent.Id);

                        if (objNewEvent != null)
                        {
                            objEvent = objNewEvent.Clone() as EventObject;
                        }

                        else
                        {
                            // With no stored copy, the converted event is kept as a single,
                            // non-repeating event.
                            objEvent.Repeat = EventObject.Repetition.NONE;
                        }
                        objNewEvent = null;
                        boolNeedtoCreateNewEvent = false;
                    }

                    // Implemenation for getting current time Zone ands its offset
                    objEvent.TimeZone = TimeZone.CurrentTimeZone.StandardName;
                    // The time zone fields describe the machine's current zone at conversion time,
                    // not any zone named in the entry. They are set after the possible clone
                    // replacement, so they apply to the clone too.
                    objEvent.TimeZoneName = TimeZone.CurrentTimeZone.StandardName;
                    objEvent.ZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();

                    String strActualUserList = String.Empty;

                    // Participants with an attendee status are joined with ';'. When a participant
                    // without a status is met, a trailing ';' left by the previous one is trimmed.
                    // Example: A with a status followed by B without one gives "A;" and then "A".
                    if (eveEntry.Participants != null && eveEntry.Participants.Count > 0)
                    {
                        for (int i = 0; i < eveEntry.Participants.Count; i++)
                        {
                            Who participant = new Google.GData.Extensions.Who();
                            participant = eveEntry.Participants[i];
                            if (participant.Attendee_Status != null)
                            {
                                strActualUserList = strActualUserList + participant.Email;
                                if (i < eveEntry.Participants.Count - 1)
                                {
                                    strActualUserList = strActualUserList + ";";
                                }
                            }

                            else
                            {
                                if (strActualUserList.Length > 0)
                                {
                                    string strLastChar = strActualUserList.Substring(strActualUserList.Length - 1, 1);
                                    if (strLastChar.Contains(";"))
                                    {
                                        strActualUserList = strActualUserList.Substring(0, strActualUserList.Length - 1);
                                    }
                                }
                            }

                        }
                    }

                    // An empty result becomes "None", the placeholder ConvertToEventEntery skips
                    // when it writes attendees.
                    if (!string.IsNullOrEmpty(strActualUserList))
                    {
                        objEvent.UserEmailList = strActualUserList;
                    }
                    else
                    {
                        objEvent.UserEmailList = "None";
                    }
                }

                return objEvent;
            }

            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // Any exception while reading the entry gives null, which ConvertToEventObjectList
                // drops.
                return null;
            }
        }

        /// <summary>
        /// Returns the number of days in one repeat period. DAILY gives 1 and WEEKLY gives 7.
        /// MONTHLY gives the length of the given month in the current culture's calendar, such as
        /// 29 for a leap-year February. YEARLY gives 365 or 366, and NONE gives 0. An invalid month
        /// or year throws inside the calendar call, is logged, and 0 is returned.
        /// </summary>
        public int RepeatDaysRange(EventObject.Repetition RepeatOption, int Month, int Year)
        {
            int intDaysRepeatRange = 0;

            try
            {
                switch (RepeatOption)
                {
                    case EventObject.Repetition.DAILY:
                        intDaysRepeatRange = 1;
                        break;

                    case EventObject.Repetition.WEEKLY:
                        intDaysRepeatRange = 7;
                        break;

                    case EventObject.Repetition.MONTHLY:
                        intDaysRepeatRange = CultureInfo.CurrentCulture.Calendar.GetDaysInMonth(Year, Month);
                        break;

                    case EventObject.Repetition.YEARLY:
                        intDaysRepeatRange = CultureInfo.CurrentCulture.Calendar.GetDaysInYear(Year);
                        break;
                }
            }

            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }

            return intDaysRepeatRange;
        }

        /// <summary>
        /// Builds the recurrence text for a Google entry from the event's start, end and Repeat, in
        /// the order DTSTART, DTEND, RRULE, VTIMEZONE. The time zone block is built from the
        /// machine's local zone, with a DAYLIGHT sub-block only when the start falls in daylight
        /// time. ConvertToEventObject parses this same layout back.
        /// </summary>
        public string EventObjectToGoogleRecurrenceString(EventObject eveObject)
        {
            string googleRecurrenceString = string.Empty;
            string googleDTSTARTString = string.Empty;
            string googleDTENDString = string.Empty;
            string googleFREQString = string.Empty;
            string googleTZIDString = string.Empty;

            // Cached zone data is cleared so that Local reflects the current system settings.
            TimeZoneInfo.ClearCachedData();
            TimeZoneInfo tzi = TimeZoneInfo.Local;

            // The base offset is the zone's standard offset. The event offset includes daylight
            // time at Date_From. The two differ only when the start is in daylight time.
            TimeSpan timespanBaseOffset = tzi.BaseUtcOffset;

            TimeSpan timespanEventOffset = tzi.GetUtcOffset(eveObject.Date_From);

            StringBuilder builderRecurrence = new StringBuilder();

            try
            {
                googleTZIDString = tzi.Id;
                // The TZID is resolved from the zone's standard name through LoadTimeZoneName.
                // When that gives nothing, the lookup is repeated using the base offset as text.
                googleTZIDString = objComDataFunc.LoadTimeZoneName(tzi.StandardName, CommonDataFunctions.TimeZoneType.Local);

                if (string.IsNullOrEmpty(googleTZIDString))
                {
                    // TimeSpan.ToString gives "hh:mm:ss" with a leading '-' when negative. A '+'
                    // is added to positive values and the colons are removed. Example: 05:30
                    // becomes "+05:30:00", then "+053000". -05:00 becomes "-050000".
                    string strBaseOffset = Convert.ToString(timespanBaseOffset);

                    if (!timespanBaseOffset.ToString().StartsWith("-") && !timespanBaseOffset.ToString().StartsWith("+"))
                    {
                        strBaseOffset = "+" + timespanBaseOffset.ToString();
                    }
                    strBaseOffset = strBaseOffset.Replace(":", null);
                    googleTZIDString = objComDataFunc.LoadTimeZoneName(strBaseOffset, CommonDataFunctions.TimeZoneType.LocalOffset);
                }

                // All-day events use VALUE=DATE with a date-only value. Timed events use TZID=name
                // with local wall time as yyyyMMddTHHmmss. The reader tells the two apart by the
                // 'T' in the value.
                if (eveObject.IsAllDay)
                {
                    googleDTSTARTString = "VALUE=DATE:" + eveObject.Date_From.ToString("yyyyMMdd");
                    googleDTENDString = "VALUE=DATE:" + eveObject.Date_To.ToString("yyyyMMdd");
                }
                else
                {
                    googleDTSTARTString = "TZID=" + googleTZIDString + ":" + eveObject.Date_From.ToString("yyyyMMdd") + "T" + eveObject.Date_From.ToString("HHmmss");


                    googleDTENDString = "TZID=" + googleTZIDString + ":" + eveObject.Date_To.ToString("yyyyMMdd") + "T" + eveObject.Date_To.ToString("HHmmss");
                }

                // FREQ is the Repeat enum member name, so WEEKLY gives "FREQ=WEEKLY". That is the
                // spelling GetEventRepetition maps back case-insensitively.
                googleFREQString = eveObject.Repeat.ToString();

                String dblUTCOffset = Convert.ToString(tzi.BaseUtcOffset).Replace(DateTimeFormatInfo.CurrentInfo.TimeSeparator, string.Empty);//(+/-)hhmm
                // The zone's standard name is used as TZNAME in both sub-blocks.
                String tempTZNAME = tzi.StandardName;

                googleRecurrenceString = "FREQ=" + googleFREQString;

                // Weekly rules also name the start's weekday in two letters.
                if (googleFREQString.CompareTo("WEEKLY") == 0)
                {
                    string byday = string.Empty;
                    byday = eveObject.Date_From.DayOfWeek.ToString();
                    // DayOfWeek.ToString gives the English enum name whatever the culture, so
                    // Wednesday always gives "WE".
                    byday = byday.Substring(0, 2).ToUpperInvariant();
                    googleRecurrenceString = googleRecurrenceString + ";BYDAY=" + byday;
                }

                // WKST follows the current culture's first day of the week, so a culture whose
                // week starts on Sunday gives "SU".
                googleRecurrenceString = googleRecurrenceString + ";WKST=" + CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek.ToString().Substring(0, 2).ToUpperInvariant(); //"MO"


                // Monthly rules repeat on the start's day of the month, for example
                // "BYMONTHDAY=31" for a start on the 31st.
                if (googleFREQString.CompareTo("MONTHLY") == 0)
                {
                    string bymonthday = eveObject.Date_From.Day.ToString();
                    googleRecurrenceString = googleRecurrenceString + ";BYMONTHDAY=" + bymonthday;
                }

                // Lines are joined with CRLF, the separator ConvertToEventObject splits on.
                // DTSTART and DTEND come before RRULE, and all three come before the time zone
                // block, which the reader stops parsing at its first TZOFFSETTO.
                builderRecurrence.Append("DTSTART;" + googleDTSTARTString + "\r\n" +
                                        "DTEND;" + googleDTENDString + "\r\n" +
                                        "RRULE:" + googleRecurrenceString + "\r\n" +
                                        "BEGIN:VTIMEZONE" + "\r\n" +
                                        "TZID:" + googleTZIDString + "\r\n" +
                                        "X-LIC-LOCATION:" + googleTZIDString + "\r\n");

                // The DAYLIGHT sub-block goes from the base offset to the event offset. Its
                // DTSTART and RRULE lines are fixed text, not derived from the local zone's actual
                // rules.
                if (tzi.IsDaylightSavingTime(eveObject.Date_From))
                {
                    // Each offset gets '+' unless negative, and the current culture's time
                    // separator is removed. Example: an event offset of 01:00 gives "+010000" when
                    // that separator is ':'.
                    builderRecurrence.Append("BEGIN:DAYLIGHT" + "\r\n" +
                                             "TZOFFSETFROM:" + (timespanBaseOffset < TimeSpan.Zero ? "" : "+") + timespanBaseOffset.ToString().Replace(DateTimeFormatInfo.CurrentInfo.TimeSeparator, string.Empty) + "\r\n" +
                                             "TZOFFSETTO:" + (timespanEventOffset < TimeSpan.Zero ? "" : "+") + timespanEventOffset.ToString().Replace(DateTimeFormatInfo.CurrentInfo.TimeSeparator, string.Empty) + "\r\n" +
                                             "TZNAME:" + tempTZNAME + "\r\n" +

                                             "DTSTART:19700405T020000" + "\r\n" +

                                             "RRULE:FREQ=YEARLY;BYMONTH=4;BYDAY=1SU" + "\r\n" +
                                             "END:DAYLIGHT" + "\r\n");
                }

                // The STANDARD sub-block goes from the event offset to the base offset. Outside
                // daylight time both values are the base offset, so FROM and TO are equal.
                builderRecurrence.Append("BEGIN:STANDARD" + "\r\n" +
                                                 "TZOFFSETFROM:" + (timespanEventOffset < TimeSpan.Zero ? "" : "+") + timespanEventOffset.ToString().Replace(DateTimeFormatInfo.CurrentInfo.TimeSeparator, string.Empty) + "\r\n" +
                                                 "TZOFFSETTO:" + (timespanBaseOffset < TimeSpan.Zero ? "" : "+") + timespanBaseOffset.ToString().Replace(DateTimeFormatInfo.CurrentInfo.TimeSeparator, string.Empty) + "\r\n" +
                                                 "TZNAME:" + tempTZNAME + "\r\n");

                // The DTSTART line of the STANDARD sub-block, and whether it has an RRULE, depend
                // on the same daylight-time test as the DAYLIGHT block above, so the two blocks
                // stay paired.
                if (tzi.IsDaylightSavingTime(eveObject.Date_From))
                {
                    builderRecurrence.Append("DTSTART:19701025T020000" + "\r\n" +
                                            "RRULE:FREQ=YEARLY;BYMONTH=10;BYDAY=-1SU" + "\r\n");
                }

                else
                {
                    builderRecurrence.Append("DTSTART:19700101T000000" + "\r\n");
                }

                // The final line has no trailing CRLF.
                builderRecurrence.Append("END:STANDARD" + "\r\nEND:VTIMEZONE");
            }

            catch (Exception ex)
            {
                // On an exception, the text appended so far is still returned, possibly empty.
                // ConvertToEventEntery stores whatever comes back as the recurrence value.
                ExceptionLogger.AppendToLog(ex);

            }

            return builderRecurrence.ToString();
        }

        /// <summary>
        /// Converts Reminder string to Google Calendar Reminder Minutes (counted in seconds)
        /// </summary>
        /// <param name="Reminder">Minutes string</param>
        /// <returns>Google Calendar Reminder Minutes counted in seconds as string</returns>
        public string ConvertToGCalReminder(string Reminder)
        {
            // Maps reminder names to fixed hex-style strings. GetEventReminder has matching cases
            // for each of these strings except the one written for Minutes_0. Names not listed
            // here, such as Hours_2, Hours_4, Days_4, Weeks_2, OnDate and None, give an empty
            // string.
            string strReturn = string.Empty;

            try
            {
                strReturn = string.Empty;

                // The match is exact and case-sensitive, so "minutes_5" gives an empty string.
                switch (Reminder)
                {
                    case "Weeks_1":
                        strReturn = "0x00002760";
                        break;

                    case "Days_2":
                        strReturn = "0x00000b40";
                        break;

                    case "Days_1":
                        strReturn = "0x000005a0";
                        break;

                    case "Hours_12":
                        strReturn = "0x000002d0";
                        break;

                    case "Hours_3":
                        strReturn = "0x000000b4";
                        break;

                    case "Hours_1":
                        strReturn = "0x0000003c";
                        break;

                    case "Minutes_45":
                        strReturn = "0x0000002d";
                        break;

                    case "Minutes_30":
                        strReturn = "0x0000001e";
                        break;

                    case "Minutes_25":
                        strReturn = "0x00000019";
                        break;

                    case "Minutes_20":
                        strReturn = "0x00000014";
                        break;

                    case "Minutes_15":
                        strReturn = "0x0000000f";
                        break;

                    case "Minutes_10":
                        strReturn = "0x0000000a";
                        break;

                    case "Minutes_5":
                        strReturn = "0x00000005";
                        break;

                    case "Minutes_0":
                        strReturn = "0x00000000";
                        break;
                }
            }

            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // Null is returned only after a logged exception. An unknown name gives an empty
                // string instead.
                strReturn = null;
            }

            return strReturn;
        }

        ///// <summary>
        ///// Converts Xml Node to Event Object
        ///// </summary>
        ///// <param name="node">XMLnode</param>
        ///// <returns>EventObject</returns>
        public EventObject ConvertToEventObject(System.Xml.XmlNode node)
        {
            // The node must be an XmlElement or null. Any other node type makes this cast throw
            // before the try block, so the exception reaches the caller.
            XmlElement element = (XmlElement)node;

            if (element != null)
            {
                // Reads one stored event from the application's XML. Some values are attributes of
                // the element (Id, Width, Slot, the sync flags, PublishDate, UpdateDate) and the
                // rest are child tags. Attendee addresses come from AppInteraction by Id, not from
                // the XML.
                EventObject objEvent = new EventObject();
                try
                {
                    // Width is parsed with the current culture, so its decimal separator must
                    // match the culture that wrote it.
                    if (element.GetAttribute("Width") != "")
                    {
                        objEvent.Width = Convert.ToDouble(element.GetAttribute("Width"));
                    }

                    // An unparseable value is ignored and the property keeps its default.
                    if (element.GetAttribute("IsRecurecneChangedtoNone") != "")
                    {
                        try
                        {
                            objEvent.IsRecurecneChangedtoNone = Convert.ToBoolean(element.GetAttribute("IsRecurecneChangedtoNone"));
                        }

                        catch
                        { }
                    }

                    // A missing Slot attribute defaults to 1, the same slot
                    // ConvertToEventObjectFromWCalString gives imported events.
                    if (element.GetAttribute("Slot") != "")
                    {
                        objEvent.Slot = Convert.ToInt32(element.GetAttribute("Slot"));
                    }

                    else
                    {
                        objEvent.Slot = 1;
                    }

                    // GetAttribute returns an empty string for a missing Id. That empty Id is
                    // still used for the email lookup below.
                    objEvent.Id = element.GetAttribute("Id");


                    try
                    {
                        if (element.GetAttribute("IsRecurecneChangedtoNone") != null || element.GetAttribute("IsRecurecneChangedtoNone") != String.Empty)
                            objEvent.IsRecurecneChangedtoNone = Convert.ToBoolean(element.GetAttribute("IsRecurecneChangedtoNone"));
                    }

                    catch
                    {
                    }

                    #region

                    // When the thread culture is ar-SA, it is replaced with en-US for the rest of
                    // the thread's life, not just this call. The date and number parsing below
                    // then runs with en-US formats.
                    if (Thread.CurrentThread.CurrentCulture.TextInfo.CultureName == "ar-SA")
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    }

                    if (Thread.CurrentThread.CurrentUICulture.TextInfo.CultureName == "ar-SA")
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                    }

                    #endregion

                    // All child-tag reads go through this wrapper. Each field is guarded by an
                    // existence check, and most fall back to an empty string when the tag is
                    // missing.
                    XmlElementEx eventXmlElementEx = new XmlElementEx(element);

                    // A missing or empty attribute means false. Other text goes through
                    // Convert.ToBoolean, which accepts "True" and "False" in any case and throws
                    // for anything else, making the whole method return null.
                    objEvent.SyncToAppCalNeeded = element.GetAttribute("ACalSync") == string.Empty ? false : Convert.ToBoolean(element.GetAttribute("ACalSync"));

                    objEvent.SyncToGCalNeeded = element.GetAttribute("GCalSync") == string.Empty ? false : Convert.ToBoolean(element.GetAttribute("GCalSync"));

                    objEvent.SyncToWinCalNeeded = element.GetAttribute("WCalSync") == string.Empty ? false : Convert.ToBoolean(element.GetAttribute("WCalSync"));

                    // A missing tag gives an empty string. InnerText is looked up once for the
                    // test and once more for the value.
                    objEvent.GoogleId = (objComDataFunc.CheckTagExists("GoogleId", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("GoogleId").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("GoogleId").InnerText : string.Empty) : string.Empty);

                    objEvent.VistaCalendarId = (objComDataFunc.CheckTagExists("VistaCalendarId", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("VistaCalendarId").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("VistaCalendarId").InnerText : string.Empty) : string.Empty);

                    objEvent.Description = (objComDataFunc.CheckTagExists("EventDescription", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("EventDescription").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("EventDescription").InnerText : string.Empty) : string.Empty);

                    objEvent.Title = (objComDataFunc.CheckTagExists("EventTitle", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("EventTitle").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("EventTitle").InnerText : string.Empty) : string.Empty);

                    // A missing EventTypeId tag gives 7. Non-numeric text throws and the method
                    // returns null.
                    objEvent.EventTypeId = (objComDataFunc.CheckTagExists("EventTypeId", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("EventTypeId").InnerText != null ? Convert.ToInt64(eventXmlElementEx.GetFirstElementByTagName("EventTypeId").InnerText) : 7) : 7);

                    // The end date is parsed with GetCultureSpecificDate. A missing or empty tag
                    // falls back to the current time, so an event with no stored dates starts and
                    // ends "now".
                    objEvent.Date_To = (objComDataFunc.CheckTagExists("EventDateTo", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText != String.Empty) ? GetCultureSpecificDate(eventXmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText) : DateTime.Now) : DateTime.Now);
                    // Time_To is written in 24-hour "HH:mm" form from the parsed date, unlike the
                    // culture short time used by the Google reader.
                    objEvent.Time_To = objEvent.Date_To.ToString("HH:mm");

                    objEvent.Date_From = (objComDataFunc.CheckTagExists("EventDateFrom", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText != String.Empty) ? GetCultureSpecificDate(eventXmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText) : DateTime.Now) : DateTime.Now);
                    objEvent.Time_From = objEvent.Date_From.ToString("HH:mm");

                    // Location has no placeholder here. A missing tag gives an empty string, not
                    // "Anonymous Location".
                    objEvent.Where = (objComDataFunc.CheckTagExists("Location", eventXmlElementEx) ? eventXmlElementEx.GetFirstElementByTagName("Location").InnerText : string.Empty);

                    // Published and Updated come from attributes through ConvertStringToDate, not
                    // from child tags.
                    objEvent.Published = objComDataFunc.ConvertStringToDate(element.GetAttribute("PublishDate"));

                    objEvent.Updated = objComDataFunc.ConvertStringToDate(element.GetAttribute("UpdateDate"));

                    // UI type text is matched case-insensitively by ConvertToEventUITypes. A
                    // missing, empty or unknown value gives SingleDayEvent.
                    objEvent.EventUIType = (objComDataFunc.CheckTagExists("EventUITypes", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("EventUITypes").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("EventUITypes").InnerText != String.Empty) ? ConvertToEventUITypes(eventXmlElementEx.GetFirstElementByTagName("EventUITypes").InnerText) : EventObject.EventUITypes.SingleDayEvent) : EventObject.EventUITypes.SingleDayEvent);

                    // IsRecurring and IsAllDay default to false when missing or empty. Text other
                    // than a boolean throws and the method returns null.
                    objEvent.IsRecurring = (objComDataFunc.CheckTagExists("IsRecurring", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("IsRecurring").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("IsRecurring").InnerText != String.Empty) ? Convert.ToBoolean(eventXmlElementEx.GetFirstElementByTagName("IsRecurring").InnerText) : false) : false);

                    objEvent.Reminder = (objComDataFunc.CheckTagExists("Reminder", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("Reminder").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("Reminder").InnerText != String.Empty) ? eventXmlElementEx.GetFirstElementByTagName("Reminder").InnerText : string.Empty) : string.Empty);

                    objEvent.IsAllDay = (objComDataFunc.CheckTagExists("IsAllDay", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("IsAllDay").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("IsAllDay").InnerText != String.Empty) ? Convert.ToBoolean(eventXmlElementEx.GetFirstElementByTagName("IsAllDay").InnerText) : false) : false);

                    objEvent.Uri = (objComDataFunc.CheckTagExists("URI", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("URI").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("URI").InnerText : string.Empty) : string.Empty);

                    objEvent.TimeZone = (objComDataFunc.CheckTagExists("TimeZone", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("TimeZone").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("TimeZone").InnerText : string.Empty) : string.Empty);

                    objEvent.ZoneOffset = (objComDataFunc.CheckTagExists("TimeZoneOffset", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("TimeZoneOffset").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("TimeZoneOffset").InnerText : string.Empty) : string.Empty);

                    objEvent.TimeZoneName = (objComDataFunc.CheckTagExists("TimeZoneName", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("TimeZoneName").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("TimeZoneName").InnerText != String.Empty) ? eventXmlElementEx.GetFirstElementByTagName("TimeZoneName").InnerText : string.Empty) : string.Empty);

                    // AlarmId is guarded by CommonDataFunctions.CheckIFTagIsEmpty, where the
                    // fields above use CheckTagExists. A missing or empty value gives an empty
                    // string.
                    objEvent.AlarmId = (CommonDataFunctions.CheckIFTagIsEmpty("AlarmId", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("AlarmId").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("AlarmId").InnerText != String.Empty) ? eventXmlElementEx.GetFirstElementByTagName("AlarmId").InnerText : string.Empty) : string.Empty);

                    List<EmailObject> objEmails = new List<EmailObject>();
                    // Addresses come from the application store for this Id. Each EmailObject's
                    // Content is the address text and IsSelected marks one that also gets the
                    // attachment.
                    objEmails = AppInteraction.Instance.GetEmailAddresses(objEvent.Id);

                    if (objEmails != null)
                    {
                        // UserEmailList gets ';' between items. Selected addresses also go into
                        // the attachment list, each followed by ';', and the trailing ';' is cut
                        // after the loop. Example: A (selected) and B give "A;B" and "A".
                        for (int i = 0; i < objEmails.Count; i++)
                        {
                            String str = objEmails[i].Content.ToString();
                            objEvent.UserEmailList = objEvent.UserEmailList + str;

                            if (objEmails[i].IsSelected)
                            {
                                objEvent.UserEmailListWithAttachment = objEvent.UserEmailListWithAttachment + str + ";";
                            }

                            if (i < objEmails.Count - 1)
                            {
                                objEvent.UserEmailList = objEvent.UserEmailList + ";";
                            }
                        }

                        if (objEvent.UserEmailListWithAttachment.Length > 0)
                        {
                            objEvent.UserEmailListWithAttachment = objEvent.UserEmailListWithAttachment.Substring(0, objEvent.UserEmailListWithAttachment.Length - 1);
                        }
                    }

                    else
                    {
                        // Only a null list from the store gives "None". An empty list leaves
                        // UserEmailList as it was on the new object.
                        objEvent.UserEmailList = "None";
                    }

                    // Repeat text is matched case-insensitively by GetEventRepetition. A missing
                    // or empty tag gives NONE.
                    if (objComDataFunc.CheckTagExists("Repeat", eventXmlElementEx))
                    {
                        if (eventXmlElementEx.GetFirstElementByTagName("Repeat").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("Repeat").InnerText != String.Empty)
                        {
                            String repeatCondition = eventXmlElementEx.GetFirstElementByTagName("Repeat").InnerText;
                            objEvent.Repeat = GetEventRepetition(repeatCondition);
                        }

                        else
                        {
                            objEvent.Repeat = EventObject.Repetition.NONE;
                        }
                    }

                    else
                    {
                        objEvent.Repeat = EventObject.Repetition.NONE;
                    }

                    return objEvent;
                }

                catch (Exception ex)
                {
                    // Any conversion error is logged and gives null.
                    ExceptionLogger.AppendToLog(ex);
                    return null;
                }

                finally
                {
                    objEvent.Dispose();
                }
            }

            // A null node returns null without logging.
            return null;
        }


        /// <summary>
        /// Another XML reader, built on the static helpers CheckIFTagIsEmpty,
        /// ConvertDateToEnglishCulture, ConvertEventUITypes and GetEventRepetitionEx. It reads
        /// neither Width nor Slot, and it does not write "None" into UserEmailList when the store
        /// returns no email list.
        /// </summary>
        public EventObject FetchEventFromNode(System.Xml.XmlNode node)
        {
            // As in ConvertToEventObject(XmlNode), the node must be an XmlElement or null, because
            // the cast runs before the try.
            XmlElement element = (XmlElement)node;

            if (element != null)
            {
                try
                {
                    #region


                    // The thread culture switch happens here before any field is read, and it
                    // stays in effect after the method returns.
                    if (Thread.CurrentThread.CurrentCulture.TextInfo.CultureName == "ar-SA")
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    }

                    if (Thread.CurrentThread.CurrentUICulture.TextInfo.CultureName == "ar-SA")
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                    }


                    #endregion
                    // From here on, most child-tag reads are guarded by CheckIFTagIsEmpty.
                    // EventTypeId still uses the instance CheckTagExists.
                    XmlElementEx eventXmlElementEx = new XmlElementEx(element);

                    EventObject objEvent = new EventObject();
                    // A missing Id attribute gives an empty string, which is also the key for the
                    // email lookup below.
                    objEvent.Id = element.GetAttribute("Id");

                    try
                    {
                        if (element.GetAttribute("IsRecurecneChangedtoNone") != null || element.GetAttribute("IsRecurecneChangedtoNone") != String.Empty)
                            objEvent.IsRecurecneChangedtoNone = Convert.ToBoolean(element.GetAttribute("IsRecurecneChangedtoNone"));
                       
                    }

                    catch
                    {
                    }

                    // Sync attributes follow the same rule as the other reader: empty means false,
                    // and non-boolean text throws and the method returns null.
                    objEvent.SyncToAppCalNeeded = element.GetAttribute("ACalSync") == string.Empty ? false : Convert.ToBoolean(element.GetAttribute("ACalSync"));

                    objEvent.SyncToGCalNeeded = element.GetAttribute("GCalSync") == string.Empty ? false : Convert.ToBoolean(element.GetAttribute("GCalSync"));

                    objEvent.SyncToWinCalNeeded = element.GetAttribute("WCalSync") == string.Empty ? false : Convert.ToBoolean(element.GetAttribute("WCalSync"));

                    // GoogleId uses InnerText directly whenever the guard passes, and an empty
                    // string otherwise.
                    objEvent.GoogleId = CommonDataFunctions.CheckIFTagIsEmpty("GoogleId", eventXmlElementEx) ? eventXmlElementEx.GetFirstElementByTagName("GoogleId").InnerText : string.Empty;

                    objEvent.VistaCalendarId = (CommonDataFunctions.CheckIFTagIsEmpty("VistaCalendarId", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("VistaCalendarId").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("VistaCalendarId").InnerText : string.Empty) : string.Empty);

                    objEvent.Description = (CommonDataFunctions.CheckIFTagIsEmpty("EventDescription", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("EventDescription").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("EventDescription").InnerText : string.Empty) : string.Empty);

                    objEvent.Title = (CommonDataFunctions.CheckIFTagIsEmpty("EventTitle", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("EventTitle").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("EventTitle").InnerText : string.Empty) : string.Empty);

                    // Dates are parsed through ConvertDateToEnglishCulture. A missing or empty tag
                    // falls back to the current time.
                    objEvent.Date_To = (CommonDataFunctions.CheckIFTagIsEmpty("EventDateTo", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText != String.Empty) ? ConvertDateToEnglishCulture(eventXmlElementEx.GetFirstElementByTagName("EventDateTo").InnerText) : DateTime.Now) : DateTime.Now);
                    objEvent.Time_To = objEvent.Date_To.ToString("HH:mm");

                    objEvent.Date_From = (CommonDataFunctions.CheckIFTagIsEmpty("EventDateFrom", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText != String.Empty) ? ConvertDateToEnglishCulture(eventXmlElementEx.GetFirstElementByTagName("EventDateFrom").InnerText) : DateTime.Now) : DateTime.Now);
                    objEvent.Time_From = objEvent.Date_From.ToString("HH:mm");

                    objEvent.Where = CommonDataFunctions.CheckIFTagIsEmpty("Location", eventXmlElementEx) ? eventXmlElementEx.GetFirstElementByTagName("Location").InnerText : string.Empty;

                    objEvent.Published = objComDataFunc.ConvertStringToDate(element.GetAttribute("PublishDate"));

                    objEvent.Updated = objComDataFunc.ConvertStringToDate(element.GetAttribute("UpdateDate"));

                    // UI type and repeat use the static twins of the mapping methods, which follow
                    // the same rules as the instance versions.
                    objEvent.EventUIType = (CommonDataFunctions.CheckIFTagIsEmpty("EventUITypes", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("EventUITypes").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("EventUITypes").InnerText != String.Empty) ? ConvertEventUITypes(eventXmlElementEx.GetFirstElementByTagName("EventUITypes").InnerText) : EventObject.EventUITypes.SingleDayEvent) : EventObject.EventUITypes.SingleDayEvent);

                    // A missing EventTypeId gives 7. Non-numeric text throws and the method
                    // returns null.
                    objEvent.EventTypeId = (objComDataFunc.CheckTagExists("EventTypeId", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("EventTypeId").InnerText != null ? Convert.ToInt64(eventXmlElementEx.GetFirstElementByTagName("EventTypeId").InnerText) : 7) : 7);

                    objEvent.IsRecurring = (CommonDataFunctions.CheckIFTagIsEmpty("IsRecurring", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("IsRecurring").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("IsRecurring").InnerText != String.Empty) ? Convert.ToBoolean(eventXmlElementEx.GetFirstElementByTagName("IsRecurring").InnerText) : false) : false);

                    objEvent.Reminder = (CommonDataFunctions.CheckIFTagIsEmpty("Reminder", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("Reminder").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("Reminder").InnerText != String.Empty) ? eventXmlElementEx.GetFirstElementByTagName("Reminder").InnerText : string.Empty) : string.Empty);

                    objEvent.IsAllDay = (CommonDataFunctions.CheckIFTagIsEmpty("IsAllDay", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("IsAllDay").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("IsAllDay").InnerText != String.Empty) ? Convert.ToBoolean(eventXmlElementEx.GetFirstElementByTagName("IsAllDay").InnerText) : false) : false);

                    objEvent.Uri = (CommonDataFunctions.CheckIFTagIsEmpty("URI", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("URI").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("URI").InnerText : string.Empty) : string.Empty);

                    objEvent.TimeZone = (CommonDataFunctions.CheckIFTagIsEmpty("TimeZone", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("TimeZone").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("TimeZone").InnerText : string.Empty) : string.Empty);

                    objEvent.ZoneOffset = (CommonDataFunctions.CheckIFTagIsEmpty("TimeZoneOffset", eventXmlElementEx) ? (eventXmlElementEx.GetFirstElementByTagName("TimeZoneOffset").InnerText != null ? eventXmlElementEx.GetFirstElementByTagName("TimeZoneOffset").InnerText : string.Empty) : string.Empty);

                    objEvent.TimeZoneName = (CommonDataFunctions.CheckIFTagIsEmpty("TimeZoneName", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("TimeZoneName").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("TimeZoneName").InnerText != String.Empty) ? eventXmlElementEx.GetFirstElementByTagName("TimeZoneName").InnerText : string.Empty) : string.Empty);

                    objEvent.AlarmId = (CommonDataFunctions.CheckIFTagIsEmpty("AlarmId", eventXmlElementEx) ? ((eventXmlElementEx.GetFirstElementByTagName("AlarmId").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("AlarmId").InnerText != String.Empty) ? eventXmlElementEx.GetFirstElementByTagName("AlarmId").InnerText : string.Empty) : string.Empty);

                    List<EmailObject> objEmails = new List<EmailObject>();
                    // Addresses again come from the application store by Id, not from the XML.
                    objEmails = AppInteraction.Instance.GetEmailAddresses(objEvent.Id);

                    // This gives the same result as the loop in ConvertToEventObject(XmlNode): ';'
                    // between addresses, and a selected-address list with its trailing ';' cut.
                    // The separator is appended before the selection test here.
                    if (objEmails != null)
                    {
                        for (int i = 0; i < objEmails.Count; i++)
                        {
                            String str = objEmails[i].Content.ToString();
                            objEvent.UserEmailList = objEvent.UserEmailList + str;
                            if (i < objEmails.Count - 1)
                            {
                                objEvent.UserEmailList = objEvent.UserEmailList + ";";
                            }

                            if (objEmails[i].IsSelected)
                            {
                                objEvent.UserEmailListWithAttachment = objEvent.UserEmailListWithAttachment + str + ";";
                            }
                        }


                        if (objEvent.UserEmailListWithAttachment.Length > 0)
                        {
                            objEvent.UserEmailListWithAttachment = objEvent.UserEmailListWithAttachment.Substring(0, objEvent.UserEmailListWithAttachment.Length - 1);
                        }
                    }


                    // A missing or empty Repeat tag gives NONE. Any other text is matched
                    // case-insensitively by GetEventRepetitionEx.
                    if (CommonDataFunctions.CheckIFTagIsEmpty("Repeat", eventXmlElementEx))
                    {
                        if (eventXmlElementEx.GetFirstElementByTagName("Repeat").InnerText != null && eventXmlElementEx.GetFirstElementByTagName("Repeat").InnerText != String.Empty)
                        {
                            String repeatCondition = eventXmlElementEx.GetFirstElementByTagName("Repeat").InnerText;
                            objEvent.Repeat = (GetEventRepetitionEx(repeatCondition));
                        }

                        else
                        {
                            objEvent.Repeat = EventObject.Repetition.NONE;
                        }
                    }

                    else
                    {
                        objEvent.Repeat = EventObject.Repetition.NONE;
                    }

                    return (objEvent);
                }

                catch (Exception ex)
                {
                    // Errors are logged and give null.
                    ExceptionLogger.AppendToLog(ex);
                    return null;
                }
            }

            // A null node gives null.
            return null;
        }

        /// <summary>
        /// Every occurrence of the current culture's time separator is replaced with ':' before
        /// Convert.ToDateTime parses the text with the current culture. Under a culture whose
        /// separator is already ':', the text is parsed unchanged.
        /// </summary>
        public DateTime GetCultureSpecificDate(String Date)
        {
            String EnglishDate = Date.Replace(DateTimeFormatInfo.CurrentInfo.TimeSeparator, ":");
            return (Convert.ToDateTime(EnglishDate));
        }

        /// <summary>
        /// A static copy of GetCultureSpecificDate, used by FetchEventFromNode. The replacement and
        /// the culture-dependent parse are identical.
        /// </summary>
        public static DateTime ConvertDateToEnglishCulture(String Date)
        {
            String EnglishDate = Date.Replace(DateTimeFormatInfo.CurrentInfo.TimeSeparator, ":");
            return (Convert.ToDateTime(EnglishDate));
        }

        /// <summary>
        /// An exact, case-sensitive match. Anything other than "Circular", including null, gives
        /// Rectangular.
        /// </summary>
        public EventObject.EventUIShapes ConvertToEventUIShapes(string Shape)
        {
            if (Shape == "Rectangular")
            {
                return EventObject.EventUIShapes.Rectangular;
            }

            if (Shape == "Circular")
            {
                return EventObject.EventUIShapes.Circular;
            }

            return EventObject.EventUIShapes.Rectangular;
        }

        /// <summary>
        /// A static twin of ConvertToEventUIShapes with identical rules.
        /// </summary>
        public static EventObject.EventUIShapes ConvertEventUIShapes(string Shape)
        {
            if (Shape == "Rectangular")
            {
                return EventObject.EventUIShapes.Rectangular;
            }

            if (Shape == "Circular")
            {
                return EventObject.EventUIShapes.Circular;
            }

            return EventObject.EventUIShapes.Rectangular;
        }

        /// <summary>
        /// Lower-cases the text before matching, so the output of EventUITypes.ToString, including
        /// "MUltiDayEvent", maps back to the same member. Null input throws. Unknown text gives
        /// SingleDayEvent.
        /// </summary>
        public EventObject.EventUITypes ConvertToEventUITypes(string UIType)
        {
            UIType = UIType.ToLowerInvariant();

            switch (UIType)
            {
                case "alldayevent":
                    return EventObject.EventUITypes.AllDayEvent;

                case "singledayevent":
                    return EventObject.EventUITypes.SingleDayEvent;

                case "multidayevent":
                    return EventObject.EventUITypes.MUltiDayEvent;

                case "eventcount":
                    return EventObject.EventUITypes.EventCount;
            }

            return EventObject.EventUITypes.SingleDayEvent;
        }

        /// <summary>
        /// A static twin of ConvertToEventUITypes, used by FetchEventFromNode. It has the same
        /// lower-casing, the same default and the same throw on null.
        /// </summary>
        public static EventObject.EventUITypes ConvertEventUITypes(string UIType)
        {
            UIType = UIType.ToLowerInvariant();

            switch (UIType)
            {
                case "alldayevent":
                    return EventObject.EventUITypes.AllDayEvent;

                case "singledayevent":
                    return EventObject.EventUITypes.SingleDayEvent;

                case "multidayevent":
                    return EventObject.EventUITypes.MUltiDayEvent;

                case "eventcount":
                    return EventObject.EventUITypes.EventCount;
            }

            return EventObject.EventUITypes.SingleDayEvent;
        }


        /// <summary>
        /// Maps repeat text case-insensitively, so the RRULE FREQ value "WEEKLY" and a stored
        /// "Weekly" both give WEEKLY. Empty or unknown text gives NONE, and null throws.
        /// </summary>
        public EventObject.Repetition GetEventRepetition(string strRepeat)
        {
            strRepeat = strRepeat.ToLowerInvariant();
            switch (strRepeat)
            {
                case "daily":
                    return EventObject.Repetition.DAILY;

                case "weekly":
                    return EventObject.Repetition.WEEKLY;

                case "monthly":
                    return EventObject.Repetition.MONTHLY;

                case "yearly":
                    return EventObject.Repetition.YEARLY;
            }
            return EventObject.Repetition.NONE;
        }



        /// <summary>
        /// A static twin of GetEventRepetition with identical rules, used by FetchEventFromNode.
        /// </summary>
        public static EventObject.Repetition GetEventRepetitionEx(string strRepeat)
        {
            strRepeat = strRepeat.ToLowerInvariant();
            switch (strRepeat)
            {
                case "daily":
                    return EventObject.Repetition.DAILY;

                case "weekly":
                    return EventObject.Repetition.WEEKLY;

                case "monthly":
                    return EventObject.Repetition.MONTHLY;

                case "yearly":
                    return EventObject.Repetition.YEARLY;
            }
            return EventObject.Repetition.NONE;
        }



        /// <summary>
        /// Maps the exact enum-style name to the ReminderBefore member of the same name. The match
        /// is case-sensitive, and unknown text gives None.
        /// </summary>
        public static EventObject.ReminderBefore GetEventsReminder(string strReminder)
        {
            switch (strReminder)
            {
                case "Minutes_0":
                    return EventObject.ReminderBefore.Minutes_0;

                case "Minutes_5":
                    return EventObject.ReminderBefore.Minutes_5;

                case "Minutes_10":
                    return EventObject.ReminderBefore.Minutes_10;

                case "Minutes_15":
                    return EventObject.ReminderBefore.Minutes_15;

                case "Minutes_20":
                    return EventObject.ReminderBefore.Minutes_20;

                case "Minutes_25":
                    return EventObject.ReminderBefore.Minutes_25;

                case "Minutes_30":
                    return EventObject.ReminderBefore.Minutes_30;

                case "Minutes_45":
                    return EventObject.ReminderBefore.Minutes_45;

                case "Hours_1":
                    return EventObject.ReminderBefore.Hours_1;

                case "Hours_2":
                    return EventObject.ReminderBefore.Hours_2;

                case "Hours_3":
                    return EventObject.ReminderBefore.Hours_3;

                case "Hours_4":
                    return EventObject.ReminderBefore.Hours_4;

                case "Hours_12":
                    return EventObject.ReminderBefore.Hours_12;

                case "Days_1":
                    return EventObject.ReminderBefore.Days_1;

                case "Days_2":
                    return EventObject.ReminderBefore.Days_2;

                case "Days_4":
                    return EventObject.ReminderBefore.Days_4;

                case "Weeks_1":
                    return EventObject.ReminderBefore.Weeks_1;

                case "Weeks_2":
                    return EventObject.ReminderBefore.Weeks_2;

                case "OnDate":
                    return EventObject.ReminderBefore.OnDate;

                case "None":
                    return EventObject.ReminderBefore.None;

                default:
                    return EventObject.ReminderBefore.None;
            }
        }


        /// <summary>
        /// converts strings from xml format to Reminder combobox setting 
        /// </summary>
        /// <param name="strReminderOption">xml fomat of reminder</param>
        /// <returns>combobox reminder perception</returns>
        public static string ConvertXMLReminderOptionToComboBoxOptions(string strReminderOption)
        {
            // Reduces stored reminder names, and the combobox phrases themselves, to the few
            // options the combobox offers. Only 5, 15 and 30 minutes, 1 and 2 hours, 1 day and 1
            // week survive. Every other value, including Minutes_10 and Hours_3, shows as "None".
            string strReminder = string.Empty;

            try
            {

                switch (strReminderOption)
                {
                    case "Minutes_0":
                        strReminder = "None";
                        break;

                    case "Minutes_5":
                    case "5 Minutes Before":
                        strReminder = "5 Minutes Before";
                        break;

                    case "Minutes_10":
                        strReminder = "None";
                        break;

                    case "Minutes_15":
                    case "15 Minutes Before":
                        strReminder = "15 Minutes Before";
                        break;

                    case "Minutes_20":
                        strReminder = "None";
                        break;

                    case "Minutes_25":
                        strReminder = "None";
                        break;

                    case "Minutes_30":
                    case "30 Minutes Before":
                        strReminder = "30 Minutes Before";
                        break;

                    case "Minutes_45":
                        strReminder = "None";
                        break;

                    case "Hours_1":
                    case "1 Hour Before":
                        strReminder = "1 Hour Before";
                        break;

                    // Both "Hours_2" and the phrase "2 Hour Before" give "2 Hours Before", so a
                    // stored singular phrase comes out plural.
                    case "Hours_2":
                    case "2 Hour Before":
                        strReminder = "2 Hours Before";
                        break;

                    case "Hours_3":
                        strReminder = "None";
                        break;

                    case "Hours_4":
                        strReminder = "None";
                        break;

                    case "Hours_12":
                        strReminder = "None";
                        break;

                    case "Days_1":
                    case "1 Day Before":
                        strReminder = "1 Day Before";
                        break;

                    case "Days_2":
                        strReminder = "None";
                        break;

                    case "Days_4":
                        strReminder = "None";
                        break;

                    case "Weeks_1":
                    case "1 Week Before":
                        strReminder = "1 Week Before";
                        break;

                    case "Weeks_2":
                        strReminder = "None";
                        break;

                    case "OnDate":
                        strReminder = "None";
                        break;

                    case "None":
                        strReminder = "None";
                        break;

                    default:
                        strReminder = "None";
                        break;
                }

            }

            catch (Exception ExpObj)
            {
                // Nothing in the switch is expected to throw. If something does, the error is
                // logged and the empty starting value is returned.
                ExceptionLogger.AppendToLog(ExpObj);
            }

            return strReminder;
        }

        /// <summary>
        /// Lower-cases the text, then matches one of three families: "N minutes before" phrases
        /// built by ConvertToEventObject, ISO 8601 durations from Windows Calendar TRIGGER or
        /// DURATION values, and the hex-style strings from ConvertToGCalReminder. Example: "PT15M"
        /// becomes "pt15m", which gives Minutes_15. A leading '-' must be removed first, as
        /// ConvertToEventObjectFromWCalString does. Null throws.
        /// </summary>
        public EventObject.ReminderBefore GetEventReminder(string strReminder)
        {
            strReminder = strReminder.ToLowerInvariant();
            switch (strReminder)
            {
                // Only these eight phrases are recognised. Any other phrase gives None.
                case "5 minutes before":
                    return EventObject.ReminderBefore.Minutes_5;

                case "10 minutes before":
                    return EventObject.ReminderBefore.Minutes_10;

                case "15 minutes before":
                    return EventObject.ReminderBefore.Minutes_15;

                case "30 minutes before":
                    return EventObject.ReminderBefore.Minutes_30;

                case "1 hour before":
                    return EventObject.ReminderBefore.Hours_1;

                case "2 hours before":
                    return EventObject.ReminderBefore.Hours_2;

                case "1 day before":
                    return EventObject.ReminderBefore.Days_1;

                case "1 week before":
                    return EventObject.ReminderBefore.Weeks_1;

                // Durations are compared after lower-casing, so "PT1H" and "pt1h" both give
                // Hours_1.
                case "pt0m":
                    return EventObject.ReminderBefore.Minutes_0;

                case "pt5m":
                    return EventObject.ReminderBefore.Minutes_5;

                case "pt10m":
                    return EventObject.ReminderBefore.Minutes_10;

                case "pt15m":
                    return EventObject.ReminderBefore.Minutes_15;

                case "pt20m":
                    return EventObject.ReminderBefore.Minutes_20;

                case "pt25m":
                    return EventObject.ReminderBefore.Minutes_25;

                case "pt30m":
                    return EventObject.ReminderBefore.Minutes_30;

                case "pt45m":
                    return EventObject.ReminderBefore.Minutes_45;

                case "pt1h":
                    return EventObject.ReminderBefore.Hours_1;

                case "pt2h":
                    return EventObject.ReminderBefore.Hours_2;

                case "pt3h":
                    return EventObject.ReminderBefore.Hours_3;

                case "pt4h":
                    return EventObject.ReminderBefore.Hours_4;

                case "pt12h":
                    return EventObject.ReminderBefore.Hours_12;

                case "p1d":
                    return EventObject.ReminderBefore.Days_1;

                case "p2d":
                    return EventObject.ReminderBefore.Days_2;

                case "p4d":
                    return EventObject.ReminderBefore.Days_4;

                case "p1w":
                    return EventObject.ReminderBefore.Weeks_1;

                case "p2w":
                    return EventObject.ReminderBefore.Weeks_2;

                // The hex-style strings are matched in lower case, and that is how
                // ConvertToGCalReminder writes them.
                case "0x00002760":
                    return EventObject.ReminderBefore.Weeks_1;

                case "0x00000b40":
                    return EventObject.ReminderBefore.Days_2;

                case "0x000005a0":
                    return EventObject.ReminderBefore.Days_1;

                case "0x000002d0":
                    return EventObject.ReminderBefore.Hours_12;

                case "0x000000b4":
                    return EventObject.ReminderBefore.Hours_3;

                case "0x0000003c":
                    return EventObject.ReminderBefore.Hours_1;

                case "0x0000002d":
                    return EventObject.ReminderBefore.Minutes_45;

                case "0x0000001e":
                    return EventObject.ReminderBefore.Minutes_30;

                case "0x00000019":
                    return EventObject.ReminderBefore.Minutes_25;

                case "0x00000014":
                    return EventObject.ReminderBefore.Minutes_20;

                case "0x0000000f":
                    return EventObject.ReminderBefore.Minutes_15;

                case "0x0000000a":
                    return EventObject.ReminderBefore.Minutes_10;

                case "0x00000005":
                    return EventObject.ReminderBefore.Minutes_5;

                // Unknown or empty text, including the empty phrase ConvertToEventObject builds
                // for a zero reminder, gives None.
                default:
                    return EventObject.ReminderBefore.None;
            }
        }

        /// <summary>
        /// Converts Minutes int value to string
        /// </summary>
        /// <param name="Minutes">Minutes int value</param>
        /// <returns>Minutes string value</returns>
        public string ConvertToReminder(int Minutes)
        {
            // Maps an exact number of minutes to a reminder name, so 60 gives "Hours_1" and 90
            // gives "None". ConvertToWCalEventString relies on this to decide whether an event
            // length can be written as DURATION.
            string strReturn;

            switch (Minutes)
            {
                case 0:
                    strReturn = "Minutes_0";
                    break;

                case 5:
                    strReturn = "Minutes_5";
                    break;

                case 10:
                    strReturn = "Minutes_10";
                    break;

                case 15:
                    strReturn = "Minutes_15";
                    break;

                case 20:
                    strReturn = "Minutes_20";
                    break;

                case 25:
                    strReturn = "Minutes_25";
                    break;

                case 30:
                    strReturn = "Minutes_30";
                    break;

                case 45:
                    strReturn = "Minutes_45";
                    break;

                case 60:
                    strReturn = "Hours_1";
                    break;

                case 120:
                    strReturn = "Hours_2";
                    break;

                case 180:
                    strReturn = "Hours_3";
                    break;

                case 240:
                    strReturn = "Hours_4";
                    break;

                case 720:
                    strReturn = "Hours_12";
                    break;

                case 1440:
                    strReturn = "Days_1";
                    break;

                case 2880:
                    strReturn = "Days_2";
                    break;

                case 5760:
                    strReturn = "Days_4";
                    break;

                case 10080:
                    strReturn = "Weeks_1";
                    break;

                case 20160:
                    strReturn = "Weeks_2";
                    break;

                // -128 and -64 come back as "OnDate" and "None", the inverse of
                // ConvertToReminderMinutes. Every unlisted number also gives "None".
                case -128:
                    strReturn = "OnDate";
                    break;

                case -64:
                    strReturn = "None";
                    break;

                default:
                    strReturn = "None";
                    break;
            }

            return strReturn;
        }

        /// <summary>
        /// Converts Reminder string to Minutes int value
        /// </summary>
        /// <param name="Reminder">Reminder string value</param>
        /// <returns>Minutes int value</returns>
        public int ConvertToReminderMinutes(string Reminder)
        {
            // The inverse of ConvertToReminder: for example "Hours_12" gives 720 and "Weeks_2"
            // gives 20160. Any name not listed gives the same -64 as "None", and a null name
            // reaches the default case without throwing.
            int intReturn;

            switch (Reminder)
            {
                case "Minutes_0":
                    intReturn = 0;
                    break;

                case "Minutes_5":
                    intReturn = 5;
                    break;

                case "Minutes_10":
                    intReturn = 10;
                    break;

                case "Minutes_15":
                    intReturn = 15;
                    break;

                case "Minutes_20":
                    intReturn = 20;
                    break;

                case "Minutes_25":
                    intReturn = 25;
                    break;

                case "Minutes_30":
                    intReturn = 30;
                    break;

                case "Minutes_45":
                    intReturn = 45;
                    break;

                case "Hours_1":
                    intReturn = 60;
                    break;

                case "Hours_2":
                    intReturn = 120;
                    break;

                case "Hours_3":
                    intReturn = 180;
                    break;

                case "Hours_4":
                    intReturn = 240;
                    break;

                case "Hours_12":
                    intReturn = 720;
                    break;

                case "Days_1":
                    intReturn = 1440;
                    break;

                case "Days_2":
                    intReturn = 2880;
                    break;

                case "Days_4":
                    intReturn = 5760;
                    break;

                case "Weeks_1":
                    intReturn = 10080;
                    break;

                case "Weeks_2":
                    intReturn = 20160;
                    break;

                case "OnDate":
                    intReturn = -128;
                    break;

                case "None":
                    intReturn = -64;
                    break;

                default:
                    intReturn = -64;
                    break;
            }

            return intReturn;
        }

        /// <summary>
        /// converts two character weekday to its full name
        /// </summary>
        /// <param name="DayName">two character day name</param>
        /// <returns></returns>
        public EventObject.WeekDays GetWeekDayFullName(String DayName)
        {
            // Only the first two letters count, in any case, so "WE" and "Wednesday" both give
            // Wednesday. Text shorter than two characters throws. Any other pair, such as "1S"
            // from an untrimmed "1SU", gives Sunday.
            String strDay = DayName.Substring(0, 2).ToLowerInvariant();
            if (strDay == "su")
            {
                return EventObject.WeekDays.Sunday;
            }
            if (strDay == "mo")
            {
                return EventObject.WeekDays.Monday;
            }
            if (strDay == "tu")
            {
                return EventObject.WeekDays.Tuesday;
            }
            if (strDay == "we")
            {
                return EventObject.WeekDays.Wednesday;
            }
            if (strDay == "th")
            {
                return EventObject.WeekDays.Thursday;
            }
            if (strDay == "fr")
            {
                return EventObject.WeekDays.Friday;
            }
            if (strDay == "sa")
            {
                return EventObject.WeekDays.Saturaday;
            }

            return EventObject.WeekDays.Sunday;
        }

        #region Windows Calendar
        /// <summary>
        /// converts Date to <yyyyMMddTHHmmss> format
        /// </summary>
        /// <param name="Date">date</param>
        /// <param name="Date">time</param>
        /// <returns>returns date converted into <yyyyMMddTHHmmss> format</returns>
        private string Return_T_Date(string Date, string Time)
        {
            // converting time to UTC time
            DateTime dt, Time_ToUTC;
            // Combines the date part of Date with the time of day from Time, both parsed with the
            // current culture. The result is formatted as yyyyMMddTHHmmss with no zone suffix.
            string str_T_Date;
            try
            {
                dt = Convert.ToDateTime(Date);
                Time_ToUTC = Convert.ToDateTime(Time);
                // When boolAlreadyUTC is false, the combined value, whose Kind is Unspecified and
                // is therefore treated as local, is converted to UTC. Example: local +05:30 and
                // time "09:00" give a result ending in "T033000". When it is true, the wall time
                // is written unchanged.
                if (boolAlreadyUTC == false)
                {
                    str_T_Date = new DateTime(dt.Year, dt.Month, dt.Day, Time_ToUTC.Hour, Time_ToUTC.Minute, Time_ToUTC.Second).ToUniversalTime().ToString("yyyyMMddTHHmmss");
                }

                else
                {
                    str_T_Date = new DateTime(dt.Year, dt.Month, dt.Day, Time_ToUTC.Hour, Time_ToUTC.Minute, Time_ToUTC.Second).ToString("yyyyMMddTHHmmss");

                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // A parse failure gives an empty string, so the caller writes a property line with
                // nothing after its colon.
                str_T_Date = string.Empty;
            }

            return str_T_Date;


        }

        /// <summary>
        /// converts Date to <yyyyMMddTHHmmss> format
        /// </summary>
        /// <param name="Date">date</param>
        /// <returns>returns date converted into <yyyyMMddTHHmmss> format</returns>
        private string Return_T_Date(DateTime Date)
        {
            // Formats the given value unchanged, with no UTC conversion, dropping any fraction of
            // a second.
            DateTime dt = Date;

            string str_T_Date = string.Empty;
            try
            {
                str_T_Date = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second).ToString("yyyyMMddTHHmmss");
            }

            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }

            return str_T_Date;
        }

        /// <summary>
        /// converts Date to <yyyyMMdd> format
        /// </summary>
        /// <param name="Date">date</param>
        /// <returns>returns date converted into <yyyyMMdd> format</returns>
        private string Return_Date(string Date)
        {
            DateTime dt;
            string str_Date = string.Empty;

            try
            {
                // The text is parsed with the current culture and only the date is kept, as
                // yyyyMMdd. A parse failure leaves the empty string.
                dt = Convert.ToDateTime(Date);
                str_Date = new DateTime(dt.Year, dt.Month, dt.Day).ToString("yyyyMMdd");
            }

            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }

            return str_Date;
        }

        /// <summary>
        /// Converts Event Object to WinCal Event String
        /// </summary>
        /// <param name="objEvent">EventObject</param>
        /// <returns>WinCal Specific Event String</returns>
        public string ConvertToWCalEventString(EventObject objEvent, bool BeingUpdated)
        {
            // Writes one VEVENT block for Windows Calendar. ConvertToEventObjectFromWCalString
            // reads this layout back: it splits on CRLF and keeps the description only when it
            // appears before DTSTAMP and DTSTART.
            string strWCalEvent = string.Empty;

            if (objEvent != null)
            {
                try
                {
                    // Start and end are handed to Return_T_Date as culture-formatted text.
                    // Date.ToString and the later Convert.ToDateTime both use the current culture,
                    // so the round trip relies on the culture staying the same between them.
                    string Start_Time = objEvent.Time_From;
                    string End_Time = objEvent.Time_To;
                    string Start_Date = objEvent.Date_From.Date.ToString();
                    string End_Date = objEvent.Date_To.Date.ToString();

                    // An update writes times unchanged, while a new event has its times converted
                    // to UTC. The choice is stored on the shared instance for Return_T_Date to
                    // read.
                    if (BeingUpdated)
                    {
                        boolAlreadyUTC = true;
                    }
                    else
                    {
                        boolAlreadyUTC = false;
                    }

                    StringBuilder sbrWCalEvent = new StringBuilder();

                    // Environment.NewLine ends each line. On Windows that is CRLF, the separator
                    // the reader splits on.
                    sbrWCalEvent.Append("BEGIN:VEVENT");
                    sbrWCalEvent.Append(Environment.NewLine);

                    // Each piece of UserEmailList becomes its own ATTENDEE line. The "None"
                    // placeholder is skipped in any letter case.
                    if (!string.IsNullOrEmpty(objEvent.UserEmailList) && objEvent.UserEmailList.ToLowerInvariant() != "none")
                    {
                        string[] strArrEmails = objEvent.UserEmailList.Split(';');
                        if (strArrEmails.Length > 0)
                        {
                            foreach (string email in strArrEmails)
                            {
                                sbrWCalEvent.Append("ATTENDEE:MAILTO:" + email);
                                sbrWCalEvent.Append(Environment.NewLine);
                            }
                        }
                    }

                    // The event description is written before DTSTAMP. The reader uses that
                    // position to tell it apart from the alarm's "DESCRIPTION:Reminder" line.
                    if (!string.IsNullOrEmpty(objEvent.Description))
                    {
                        sbrWCalEvent.Append("DESCRIPTION:" + objEvent.Description);
                        sbrWCalEvent.Append(Environment.NewLine);
                    }

                    // DTSTAMP is the Published time formatted unchanged, never converted to UTC.
                    sbrWCalEvent.Append("DTSTAMP:" + Return_T_Date(objEvent.Published));
                    sbrWCalEvent.Append(Environment.NewLine);

                    if (!objEvent.IsAllDay)
                    {
                        sbrWCalEvent.Append("DTSTART:" + Return_T_Date(Start_Date, Start_Time));

                        sbrWCalEvent.Append(Environment.NewLine);

                        // A timed event shorter than a day uses DURATION only when its whole
                        // minutes match a known reminder step. Example: 60 minutes gives
                        // "Hours_1", then "PT1H". 90 minutes gives "None", then null, so DTEND is
                        // written instead.
                        TimeSpan tsDuration = objEvent.Date_To.Subtract(objEvent.Date_From);
                        string strDuration = ConvertToWCalReminder(ConvertToReminder(Convert.ToInt32(tsDuration.TotalMinutes)));

                        if (tsDuration.Days == 0 && strDuration != null)
                        {
                            sbrWCalEvent.Append("DURATION:" + strDuration);
                            sbrWCalEvent.Append(Environment.NewLine);
                        }

                        else
                        {
                            // The end is built from End_Date and the Time_To text, not from
                            // Date_To's own time of day.
                            sbrWCalEvent.Append("DTEND:" + Return_T_Date(End_Date, End_Time));

                            sbrWCalEvent.Append(Environment.NewLine);
                        }
                    }

                    else
                    {
                        // All-day events are written as date-only values.
                        sbrWCalEvent.Append("DTSTART;VALUE=DATE:" + Return_Date(Start_Date));

                        sbrWCalEvent.Append(Environment.NewLine);

                        // An all-day event exactly one day long is written as DURATION:P1D. Longer
                        // ones get a date-only DTEND.
                        if ((objEvent.Date_To.Subtract(objEvent.Date_From).Days) == 1)
                        {
                            sbrWCalEvent.Append("DURATION:" + ConvertToWCalReminder("Days_1"));
                            sbrWCalEvent.Append(Environment.NewLine);
                        }

                        else
                        {
                            sbrWCalEvent.Append("DTEND;VALUE=DATE:" + Return_Date(End_Date));
                            sbrWCalEvent.Append(Environment.NewLine);
                        }
                    }

                    // The "Anonymous Location" placeholder set by the readers is left out,
                    // compared case-insensitively, so a missing location stays missing after a
                    // round trip.
                    if (objEvent.Where.ToLowerInvariant() != "anonymous location")
                    {
                        sbrWCalEvent.Append("LOCATION:" + objEvent.Where);
                        sbrWCalEvent.Append(Environment.NewLine);
                    }

                    // Only FREQ is written, as the Repeat member name. There is no BYDAY,
                    // BYMONTHDAY or WKST here, unlike the Google recurrence text.
                    if (objEvent.Repeat.ToString().ToLowerInvariant() != "none")
                    {
                        sbrWCalEvent.Append("RRULE:FREQ=" + objEvent.Repeat.ToString());
                        sbrWCalEvent.Append(Environment.NewLine);
                    }

                    sbrWCalEvent.Append("SUMMARY:" + objEvent.Title);
                    sbrWCalEvent.Append(Environment.NewLine);

                    {
                        // The UID is the Windows Calendar id when one is known, and the
                        // application's own Id when that id is "None" or empty.
                        if (objEvent.VistaCalendarId.ToLowerInvariant() == "none" || objEvent.VistaCalendarId == string.Empty || objEvent.VistaCalendarId == null)
                        {
                            sbrWCalEvent.Append("UID:" + objEvent.Id);
                            sbrWCalEvent.Append(Environment.NewLine);
                        }

                        else
                        {
                            sbrWCalEvent.Append("UID:" + objEvent.VistaCalendarId);
                            sbrWCalEvent.Append(Environment.NewLine);
                        }
                    }

                    // An alarm is written unless Reminder is "None", compared case-insensitively.
                    // Its TRIGGER is the reminder's duration with a leading '-', so Minutes_15
                    // gives "TRIGGER:-PT15M".
                    if (objEvent.Reminder.ToLowerInvariant() != "none")
                    {
                        sbrWCalEvent.Append("BEGIN:VALARM");
                        sbrWCalEvent.Append(Environment.NewLine);

                        sbrWCalEvent.Append("ACTION:DISPLAY");
                        sbrWCalEvent.Append(Environment.NewLine);

                        sbrWCalEvent.Append("DESCRIPTION:Reminder");
                        sbrWCalEvent.Append(Environment.NewLine);

                        sbrWCalEvent.Append("TRIGGER:-" + ConvertToWCalReminder(objEvent.Reminder));
                        sbrWCalEvent.Append(Environment.NewLine);

                        // The alarm uid falls back to the event Id when AlarmId is empty. The
                        // reader applies the same fallback when the line is absent.
                        sbrWCalEvent.Append("X-WR-ALARMUID:" + (objEvent.AlarmId == string.Empty ? objEvent.Id : objEvent.AlarmId));
                        sbrWCalEvent.Append(Environment.NewLine);

                        sbrWCalEvent.Append("END:VALARM");
                        sbrWCalEvent.Append(Environment.NewLine);
                    }

                    // The following X- lines carry the update time, the application id, the
                    // attachment addresses and the event type id. The reader uses them to restore
                    // Updated, Id with the SavedEvent state, UserEmailListWithAttachment and
                    // EventTypeId.
                    sbrWCalEvent.Append("X-IXVEVO-DTUPDATE:" + Return_T_Date(objEvent.Updated));
                    sbrWCalEvent.Append(Environment.NewLine);

                    sbrWCalEvent.Append("X-IXVEVO-APPID:" + objEvent.Id);
                    sbrWCalEvent.Append(Environment.NewLine);

                    // Empty pieces are removed, so a list with a trailing ';' writes no empty
                    // line.
                    string[] strArrEmailsWithAttachment = objEvent.UserEmailListWithAttachment.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    if (strArrEmailsWithAttachment.Length > 0)
                    {
                        foreach (string email in strArrEmailsWithAttachment)
                        {
                            if (!string.IsNullOrEmpty(email))
                            {
                                sbrWCalEvent.Append("X-IXVEVO-ATTACHWITH:" + email);
                                sbrWCalEvent.Append(Environment.NewLine);
                            }
                        }
                    }

                    // The numeric type id is written as plain digits. The reader parses it with
                    // Convert.ToInt64.
                    sbrWCalEvent.Append("X-IXVEVO-EVENTTYPEID:" + objEvent.EventTypeId.ToString());
                    sbrWCalEvent.Append(Environment.NewLine);

                    sbrWCalEvent.Append("END:VEVENT");
                    sbrWCalEvent.Append(Environment.NewLine);

                    strWCalEvent = sbrWCalEvent.ToString();
                }

                catch (Exception ex)
                {
                    // A failure anywhere gives an empty string, never a partial block.
                    strWCalEvent = string.Empty;
                    ExceptionLogger.AppendToLog(ex);
                }
            }

            else
            {
                // A null event gives an empty string without logging.
                return string.Empty;
            }

            return strWCalEvent;
        }

        /// <summary>
        /// Converts Reminder string to WinCalendar Reminder Minutes (counted in seconds)
        /// </summary>
        /// <param name="Reminder">Minutes string</param>
        /// <returns>WinCalendar Minutes counted in seconds as string</returns>
        public string ConvertToWCalReminder(string Reminder)
        {
            // Maps a reminder name to an ISO 8601 duration, so Minutes_45 gives "PT45M" and Days_1
            // gives "P1D". GetEventReminder maps these strings back to the same names.
            string strReturn = string.Empty;

            switch (Reminder)
            {
                case "Minutes_0":
                    strReturn = "PT0M";
                    break;

                case "Minutes_5":
                    strReturn = "PT5M";
                    break;

                case "Minutes_10":
                    strReturn = "PT10M";
                    break;

                case "Minutes_15":
                    strReturn = "PT15M";
                    break;

                case "Minutes_20":
                    strReturn = "PT20M";
                    break;

                case "Minutes_25":
                    strReturn = "PT25M";
                    break;

                case "Minutes_30":
                    strReturn = "PT30M";
                    break;

                case "Minutes_45":
                    strReturn = "PT45M";
                    break;

                case "Hours_1":
                    strReturn = "PT1H";
                    break;

                case "Hours_2":
                    strReturn = "PT2H";
                    break;

                case "Hours_3":
                    strReturn = "PT3H";
                    break;

                case "Hours_4":
                    strReturn = "PT4H";
                    break;

                case "Hours_12":
                    strReturn = "PT12H";
                    break;

                case "Days_1":
                    strReturn = "P1D";
                    break;

                case "Days_2":
                    strReturn = "P2D";
                    break;

                case "Days_4":
                    strReturn = "P4D";
                    break;

                case "Weeks_1":
                    strReturn = "P1W";
                    break;

                case "Weeks_2":
                    strReturn = "P2W";
                    break;

                // OnDate, None and any unlisted name give null. ConvertToWCalEventString tests for
                // null to fall back from DURATION to DTEND.
                default:
                    strReturn = null;
                    break;
            }

            return strReturn;
        }

        /// <summary>
        /// Creates WinCal Event object from WinCal Event string
        /// </summary>
        /// <param name="strWCalEvent">WinCal Event String</param>
        /// <returns>EventObject of WinCal Event</returns>
        public EventObject ConvertToEventObjectFromWCalString(string strWCalEvent)
        {
            // Raw property values are collected during the scan and turned into the EventObject
            // only afterwards, so the order of properties in the text mostly does not matter.
            // DESCRIPTION is the exception.
            EventObject objEvent = new EventObject();
            string strTagName = string.Empty;
            string strDateTime = string.Empty;
            string strDTSTAMP = string.Empty;
            string strDTSTART = string.Empty;
            string strDTEND = string.Empty;
            string strStartTime = string.Empty;
            string strEndTime = string.Empty;
            string strUID = string.Empty;
            string strRepeat = string.Empty;
            string strReminder = string.Empty;
            string strAppId = string.Empty;
            string strHPAlarmId = string.Empty;
            string strDURATION = string.Empty;
            string strLOCATION = string.Empty;
            string strDescription = string.Empty;
            string strTITLE = string.Empty;
            string strEmail = string.Empty;
            string strEmailWithAttachment = string.Empty;
            DateTime dtStart = new DateTime();
            DateTime dtEnd = new DateTime();
            string strUpdated = string.Empty;
            string strEventTypeId = string.Empty;

            try
            {
                // Lines are split on CRLF and blank lines dropped. Lines without a colon are
                // folded into the previous property, exactly as in ConvertToEventObject.
                string[] strArrWCalEventProperties = strWCalEvent.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < strArrWCalEventProperties.Length; i++)
                {

                    var strWCalEventProperty = strArrWCalEventProperties[i].ToString();
                    var arrValues = new string[0];
                    if (strWCalEventProperty.Contains(":"))
                    {

                        // The tag is the text before the first colon. Remaining parts are joined
                        // back with ':', so "ATTENDEE:MAILTO:x" gives the tag "ATTENDEE" and the
                        // value "MAILTO:x".
                        arrValues = strWCalEventProperty.Split(':');
                        strTagName = arrValues[0];
                        strDateTime = arrValues[1];

                        if (arrValues.Length > 2)
                        {
                            strDateTime = string.Empty;

                            for (int temp = 1; temp < arrValues.Length; temp++)
                            {
                                strDateTime += arrValues[temp].ToString();
                                if (temp < arrValues.Length - 1)
                                {
                                    strDateTime += ":";
                                }
                            }
                        }

                        int j;
                        // Continuation lines are appended to the value and the outer index skips
                        // past them.
                        for (j = i + 1; j < strArrWCalEventProperties.Length; j++)
                        {
                            if (!(strArrWCalEventProperties[j].ToString().Contains(":")) && !string.IsNullOrEmpty(strArrWCalEventProperties[j].ToString()))
                            {
                                strDateTime = strDateTime + strArrWCalEventProperties[j].ToString().Replace("\r", "");
                            }

                            else
                            {
                                break;
                            }
                        }

                        if (j != i + 1)
                            i = j - 1;

                        // A DESCRIPTION counts only before DTSTAMP and DTSTART have been seen. In
                        // the writer's layout that is the event description, while the alarm's
                        // "DESCRIPTION:Reminder" comes later and is skipped.
                        if (strTagName.Contains("DESCRIPTION") && string.IsNullOrEmpty(strDTSTAMP) && string.IsNullOrEmpty(strDTSTART))
                        {
                            strDescription = strDateTime;
                        }
                        else if (strTagName.Contains("DTSTAMP"))
                        {
                            // Tags are tested with Contains in this order, so parameterised tags
                            // such as "DTSTART;VALUE=DATE" still match.
                            strDTSTAMP = strDateTime;
                        }
                        else if (strTagName.Contains("DTSTART"))
                        {
                            strDTSTART = strDateTime;
                        }
                        else if (strTagName.Contains("DTEND"))
                        {
                            strDTEND = strDateTime;
                        }
                        else if (strTagName.Contains("DURATION"))
                        {
                            strDURATION = strDateTime;
                        }
                        else if (strTagName.Contains("LOCATION"))
                        {
                            strLOCATION = strDateTime;
                        }                       
                        else if (strTagName.Contains("RRULE"))
                        {
                            // Only FREQ is taken from the RRULE. The event's Repeat is decided by
                            // it alone.
                            string[] arrValue = strDateTime.Split(';');
                            string strRepeatTag = string.Empty;
                            string strRepeatDate = string.Empty;
                            foreach (string value in arrValue)
                            {
                                if (value.Contains("="))
                                {
                                    strRepeatTag = value.Split('=')[0];
                                    strRepeatDate = value.Split('=')[1];
                                    if (strRepeatTag.Contains("FREQ"))
                                    {
                                        strRepeat = strRepeatDate;
                                    }
                                    else if (!strRepeatTag.Contains("UNTIL") && !strRepeatTag.Contains("INTERVAL"))
                                    {
                                        if (strRepeatTag.Contains("BYDAY"))
                                        {
                                            string strByDay = strRepeatDate.Substring(strRepeatDate.Length - 2);
                                        }
                                        else if (strRepeatTag.Contains("BYMONTHDAY"))
                                        {
                                            string strByMonthDay = Convert.ToString(Math.Abs(Convert.ToInt32(strRepeatDate)));
                                        }
                                    }
                                }
                            }
                        }

                        else if (strTagName.Contains("SEQUENCE"))
                        {
                            // Any SEQUENCE other than 0 makes the whole conversion return null, so
                            // only events at sequence 0 are imported. A non-numeric sequence
                            // throws and also gives null.
                            if (Convert.ToInt32(strDateTime) != 0)
                            {
                                return null;
                            }
                        }

                        else if (strTagName.Contains("SUMMARY"))
                        {
                            strTITLE = strDateTime;
                        }
                        else if (strTagName.Contains("UID") && !strTagName.Contains("X-WR-ALARMUID"))
                        {                            
                            // The UID becomes VistaCalendarId. X-WR-ALARMUID also contains "UID",
                            // so it is excluded here and handled in the branch below.
                            strUID = strDateTime;
                        }
                        else if (!strTagName.Contains("ACTION") && !strTagName.Contains("DESCRIPTION"))
                        {
                            // ACTION lines and any remaining DESCRIPTION lines, such as the
                            // alarm's, are ignored. The other tags recognised here fill the
                            // reminder, alarm id, application id, update time, attendees,
                            // attachments and type id.
                            if (strTagName.Contains("TRIGGER"))
                            {
                                strReminder = strDateTime;
                            }
                            else if (strTagName.Contains("X-WR-ALARMUID"))
                            {
                                strHPAlarmId = strDateTime;
                            }
                            else if (strTagName.Contains("X-IXVEVO-APPID"))
                            {
                                strAppId = strDateTime;
                            }
                            else if (strTagName.Contains("X-IXVEVO-DTUPDATE"))
                            {
                                strUpdated = strDateTime;
                            }
                            else if (strTagName.Contains("ATTENDEE"))
                            {
                                // The value "MAILTO:addr" is split on ':' and the second part is
                                // taken and trimmed. A value without a colon throws, and the whole
                                // conversion returns null.
                                string[] strArrAttendees = strDateTime.Split(':');
                                if (!string.IsNullOrEmpty(strArrAttendees[1]))
                                {
                                    strArrAttendees[1] = strArrAttendees[1].Trim();
                                    strEmail = strEmail + strArrAttendees[1] + ";";
                                }
                            }
                            else if (strTagName.Contains("X-IXVEVO-ATTACHWITH"))
                            {
                                if (!string.IsNullOrEmpty(strDateTime))
                                {
                                    strEmailWithAttachment = strEmailWithAttachment + strDateTime + ";";
                                }
                            }
                            else if (strTagName.Contains("X-IXVEVO-EVENTTYPEID"))
                            {
                                strEventTypeId = strDateTime;
                            }
                        }
                    }
                }

                // Both address lists lose their trailing ';'. Empty lists become "None", the
                // placeholder the other converters use.
                if (!string.IsNullOrEmpty(strEmail))
                {
                    strEmail = strEmail.Remove(strEmail.Length - 1);
                }
                else
                {
                    strEmail = "None";
                }

                if (!string.IsNullOrEmpty(strEmailWithAttachment))
                {
                    strEmailWithAttachment = strEmailWithAttachment.Remove(strEmailWithAttachment.Length - 1);
                }
                else
                {
                    strEmailWithAttachment = "None";
                }

                #region Start Time
                {
                    if (strDTSTART.Contains("T")) //T20081203T094500-0500
                    {
                        objEvent.IsAllDay = false;
                    }
                    else //VALUE=DATE:20081203
                    {
                        objEvent.IsAllDay = true;
                    }


                    // The start is parsed by the helper, then passed through ToString and
                    // Convert.ToDateTime under the current culture. Time_From is taken in 24-hour
                    // form.
                    dtStart = objComDataFunc.ConvertToDateTimeFormat(strDTSTART);
                    strDTSTART = dtStart.ToString();
                    strStartTime = dtStart.ToString("HH:mm");

                    objEvent.Time_From = strStartTime;
                    objEvent.Date_From = Convert.ToDateTime(strDTSTART);
                }
                #endregion

                // Address lists are assigned before the end time is worked out, so they survive
                // even if the end parsing fails later in the try block.
                objEvent.UserEmailList = strEmail;
                objEvent.UserEmailListWithAttachment = strEmailWithAttachment;

                #region EndTime
                {
                    // DTEND is preferred over DURATION when both are present. If neither is
                    // present, strDTEND stays empty, Convert.ToDateTime throws below, and the
                    // conversion returns null.
                    if (strDTEND != string.Empty)
                    {
                        dtEnd = objComDataFunc.ConvertToDateTimeFormat(strDTEND);
                        if (dtEnd.ToString("HH:mm") == strStartTime && !objEvent.IsAllDay)
                        {
                            if (dtEnd.ToString("HH:mm") != "00:00" || strStartTime != "00:00" || objEvent.IsAllDay || !(dtStart.Date < dtEnd.Date))
                            {
                                objEvent.IsAllDay = false;
                                dtEnd = dtEnd.AddMinutes(0.00);
                            }
                        }

                        strDTEND = dtEnd.ToString();
                        strEndTime = dtEnd.ToString("HH:mm");
                    }

                    else if (strDURATION != string.Empty)
                    {
                        // The duration is mapped to a reminder name and then to minutes. Example:
                        // "PT1H" gives Hours_1, then 60, so the end is the start plus 60 minutes.
                        // "P1D" gives 1440 minutes.
                        intMinutesToAdd = ConvertToReminderMinutes(GetEventReminder(strDURATION).ToString());

                        strDTEND = dtStart.AddMinutes(intMinutesToAdd).ToString();
                        strEndTime = dtStart.AddMinutes(intMinutesToAdd).ToString("HH:mm");
                    }

                    objEvent.Time_To = strEndTime;
                    // Date_To is parsed from the culture-formatted string built above, so its
                    // format matches the current culture.
                    objEvent.Date_To = Convert.ToDateTime(strDTEND);

                    // An all-day event whose end falls on the same date as its start is given one
                    // extra day, matching the one-day minimum the Google reader enforces.
                    if (objEvent.IsAllDay)
                    {
                        if (objEvent.Date_From.Date == objEvent.Date_To.Date)
                        {
                            objEvent.Date_To = objEvent.Date_To.AddDays(1);
                        }
                    }
                }

                #endregion

                // Published falls back to the current time, and Updated falls back to Published,
                // so both always have a value.
                if (strDTSTAMP != string.Empty)
                {
                    objEvent.Published = objComDataFunc.ConvertToDateTimeFormat(strDTSTAMP);
                }

                else
                {
                    objEvent.Published = DateTime.Now;
                }

                if (strUpdated != string.Empty)
                {
                    objEvent.Updated = objComDataFunc.ConvertToDateTimeFormat(strUpdated);
                }

                else
                {
                    objEvent.Updated = objEvent.Published;
                }

                objEvent.VistaCalendarId = strUID;

                // Without the application id line the event is treated as new, with a fresh Id.
                // With it, the stored Id is reused and the event is marked SavedEvent.
                if (strAppId == string.Empty)
                {
                    objEvent.Id = objComDataFunc.GetNewEventId();
                    objEvent.EventState = EventObject.EventStates.NewEvent;
                }

                else
                {
                    objEvent.Id = strAppId;
                    objEvent.EventState = EventObject.EventStates.SavedEvent;
                }

                objEvent.GoogleId = "None";

                if (strTITLE != string.Empty)
                {
                    objEvent.Title = strTITLE;
                }

                else
                {
                    // An empty summary takes its title from the WPF application resource
                    // "Common_EventTittle". This needs Application.Current, and without it the
                    // conversion throws and returns null.
                    objEvent.Title = (String)System.Windows.Application.Current.FindResource("Common_EventTittle");
                }

                // An empty location is replaced by the same "Anonymous Location" placeholder that
                // ConvertToWCalEventString leaves out when writing.
                if (strLOCATION == string.Empty)
                {
                    objEvent.Where = "Anonymous Location";
                }

                else
                {
                    objEvent.Where = strLOCATION;
                }

                objEvent.Description = strDescription;
                // Repeat comes from FREQ alone. Empty or unknown text gives NONE.
                objEvent.Repeat = GetEventRepetition(strRepeat);

                // The same per-period day counts as RepeatDaysRange, computed inline from the
                // start's month and year.
                int daysRepeatRange = 0;
                switch (objEvent.Repeat)
                {
                    case EventObject.Repetition.DAILY:
                        daysRepeatRange = 1;
                        break;

                    case EventObject.Repetition.WEEKLY:
                        daysRepeatRange = 7;
                        break;

                    case EventObject.Repetition.MONTHLY:
                        daysRepeatRange = CultureInfo.CurrentCulture.Calendar.GetDaysInMonth(objEvent.Date_From.Year, objEvent.Date_From.Month);
                        break;

                    case EventObject.Repetition.YEARLY:
                        daysRepeatRange = CultureInfo.CurrentCulture.Calendar.GetDaysInYear(objEvent.Date_From.Year);
                        break;
                }

                if (objEvent.Repeat != EventObject.Repetition.NONE)
                {
                    int daysBetweenTwoDates = (objEvent.Date_To.Date - objEvent.Date_From.Date).Days;

                    // As in the Google reader, an event at least one period long loses its
                    // recurrence. The exception is an all-day event exactly one period long.
                    // Example: a DAILY all-day event spanning 1 day is kept, while a timed DAILY
                    // event spanning 1 day is not.
                    if (daysBetweenTwoDates >= daysRepeatRange)
                    {
                        if (!objEvent.IsAllDay || (daysBetweenTwoDates != daysRepeatRange))
                        {
                            // When the application store has this Id, its clone replaces the whole
                            // imported event, and the remaining lines then overwrite its reminder,
                            // alarm id, UI type, type id and sync fields.
                            EventObject objNewEvent = AppInteraction.Instance.GetEventById(objEvent.Id);

                            if (objNewEvent != null)
                            {
                                objEvent = objNewEvent.Clone() as EventObject;
                            }

                            else
                            {
                                objEvent.Repeat = EventObject.Repetition.NONE;
                            }
                            objNewEvent = null;
                        }
                    }
                }

                // IsRecurring is recomputed from the final Repeat, so it matches Repeat even after
                // the clone replacement.
                if (objEvent.Repeat == EventObject.Repetition.NONE)
                {
                    objEvent.IsRecurring = false;
                }

                else
                {
                    objEvent.IsRecurring = true;
                }

                // Reminder durations of 2 or 4 hours, 2 or 4 days and 2 weeks are cleared, so they
                // map to None. The test uses Contains on the lower-cased text.
                if ((strReminder.ToLowerInvariant().Contains("pt2h") || strReminder.ToLowerInvariant().Contains("pt4h") || strReminder.ToLowerInvariant().Contains("p2d") || strReminder.ToLowerInvariant().Contains("p4d") || strReminder.ToLowerInvariant().Contains("p2w")))
                {
                    strReminder = string.Empty;
                }

                // Every '-' is removed before matching, so the TRIGGER value "-PT15M" gives
                // Minutes_15.
                objEvent.Reminder = GetEventReminder(strReminder.Contains("-") ? strReminder.Replace("-","") : strReminder).ToString();
                // The alarm id falls back to the event Id, mirroring the fallback the writer uses.
                objEvent.AlarmId = string.IsNullOrEmpty(strHPAlarmId) ? objEvent.Id : strHPAlarmId;

                // The UI type follows the same rules as in the Google reader: all-day, single-day
                // when ending at 00:00 the next day, multi-day for other later ends, and
                // single-day otherwise.
                if (objEvent.IsAllDay)
                {
                    objEvent.EventUIType = EventObject.EventUITypes.AllDayEvent;
                }
                else
                {
                    if (objEvent.Date_To.Date > objEvent.Date_From.Date)
                    {
                        if ((objEvent.Date_To.Date - objEvent.Date_From.Date).Days == 1 && objEvent.Date_To.ToString("HHmm") == "0000")
                        {
                            objEvent.EventUIType = EventObject.EventUITypes.SingleDayEvent;
                        }
                        else
                        {
                            objEvent.EventUIType = EventObject.EventUITypes.MUltiDayEvent;
                        }
                    }
                    else
                    {
                        objEvent.EventUIType = EventObject.EventUITypes.SingleDayEvent;
                    }
                }

                // The type id line is parsed with Convert.ToInt64. Non-numeric text throws and the
                // conversion returns null.
                if (!string.IsNullOrEmpty(strEventTypeId))
                {
                    objEvent.EventTypeId = Convert.ToInt64(strEventTypeId);
                }
                else
                {
                    objEvent.EventTypeId = 7; // Misscellaneous
                }

                objEvent.EventType = "Event";
                objEvent.EventColor = System.Windows.Media.Colors.White;
                objEvent.Slot = 1;
                // An event read from Windows Calendar is marked as needing a Google sync only. The
                // other two flags are cleared.
                objEvent.SyncToWinCalNeeded = false;
                objEvent.SyncToAppCalNeeded = false;
                objEvent.SyncToGCalNeeded = true;
                objEvent.Uri = "None";
                // TimeZone is a fixed zone name. TimeZoneName and ZoneOffset come from the
                // machine's current zone at conversion time.
                objEvent.TimeZone = "Asia/Calcutta";
                objEvent.TimeZoneName = TimeZone.CurrentTimeZone.StandardName;
                objEvent.ZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();
            }

            catch (Exception ex)
            {
                // Any failure, including those from SEQUENCE, ATTENDEE, date parsing or a missing
                // title resource, is logged and gives null.
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
            return objEvent;
        }

        #endregion Windows Calendar

        #endregion Public Methods
    }
}
