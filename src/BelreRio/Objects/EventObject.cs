/*
 * Holds the data of one calendar event as plain get/set properties over private fields. These
 * cover its dates and times, recurrence, reminder, colors, attendee email lists, external ids and
 * sync flags, plus layout and print flags that other code writes into it. The constructor puts the
 * current calendar's minimum date into the date and time fields as the unset value. Clone makes a
 * shallow copy, and Equals judges sameness from a fixed subset of the fields. PrintEventPerDate
 * sets IsLastEventInList directly on instances it shares with its source lists, so such flags
 * travel with the object wherever it is referenced.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using LorvoVan.Common;
namespace BelreRio.Objects
{
    /// <summary>
    ///Event Object
    /// </summary>
    public class EventObject : ICloneable, IEquatable<EventObject>, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Together with DateOriginalStart, this keeps a date pair apart from Date_From and
        /// Date_To. Equals compares only the date parts of these two, never their time of day.
        /// </summary>
        public DateTime DateOriginalEnd
        {
            get { return _dateOriginalEnd; }
            set { _dateOriginalEnd = value; }
        }

        public DateTime DateOriginalStart
        {
            get { return _dateOriginalStart; }
            set { _dateOriginalStart = value; }
        }

        /// <summary>
        /// PrintEventPerDate.GetEventForPage sets this to true on the last event placed in a print
        /// column when the rest of that date spills into the next column. No shown code sets it
        /// back to false.
        /// </summary>
        public bool IsLastEventInList
        {
            get { return _IsLastEventInList; }
            set { _IsLastEventInList = value; }
        }

        public bool IsFirstEventInList
        {
            get { return _IsFirstEventInList; }
            set { _IsFirstEventInList = value; }
        }

        /// <summary>
        /// This and the other ForPrint and ForPrinting properties only store state for printing.
        /// This class reads none of them itself, and Equals ignores them all.
        /// </summary>
        public bool ShowAllDayHeaderForPrint
        {
            get { return _showAllDayHeaderForPrint; }
            set { _showAllDayHeaderForPrint = value; }
        }

        public bool ShowRepeatHeaderForPrint
        {
            get { return _showRepeatHeaderForPrint; }
            set { _showRepeatHeaderForPrint = value; }
        }

        public bool IsTodaysEventForPrint
        {
            get { return _isTodaysEventForPrint; }
            set { _isTodaysEventForPrint = value; }
        }

        public bool ShowHeaderTextForPrint
        {
            get { return _showHeaderTextForPrint; }
            set { _showHeaderTextForPrint = value; }
        }

        public string EventColorForPrinting
        {
            get { return _eventColorForPrinting; }
            set { _eventColorForPrinting = value; }
        }

        public bool IsAllDayMultiDayEventForPrinting
        {
            get { return _isAllDayMultiDayEventForPrinting; }
            set { _isAllDayMultiDayEventForPrinting = value; }
        }

        public bool IsInDailyRepeatListForPrinting
        {
            get { return _isInDailyRepeatListForPrinting; }
            set { _isInDailyRepeatListForPrinting = value; }
        }

        public bool IsInWeeklyRepeatListForPrining
        {
            get { return _isInWeeklyRepeatListForPrining; }
            set { _isInWeeklyRepeatListForPrining = value; }
        }

        public bool IsInAllDayListForPrinting
        {
            get { return _isInAllDayListForPrinting; }
            set { _isInAllDayListForPrinting = value; }
        }

        public bool IsInMultiDayListForPrining
        {
            get { return _isInMultiDayListForPrining; }
            set { _isInMultiDayListForPrining = value; }
        }

        /// <summary>
        /// Unlike UserEmailList, this setter stores null as given, even though the field starts as
        /// an empty string. Equals calls instance Equals on this value.
        /// </summary>
        public string UserEmailListWithAttachment
        {
            get { return _userEmailListWithAttachment; }
            set { _userEmailListWithAttachment = value; }
        }

        /// <summary>
        /// MemberwiseClone gives a shallow copy. Color, DateTime, bool and enum values are
        /// duplicated, and string fields point at the same immutable strings, so either object can
        /// be changed through its setters without touching the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }


        #endregion

        #region Public paramaters
        /// <summary>
        /// Id, GoogleId and VistaCalendarId take no part in Equals, so two events with different
        /// ids but matching content compare equal.
        /// </summary>
        public string Id { get { return _id; } set { _id = value; } }
        public long EventTypeId { get { return _eventTypeId; } set { _eventTypeId = value; } }
        /// <summary>
        /// Height, Width and Slot are only stored; this class neither computes nor checks them.
        /// </summary>
        public double Height { get { return _height; } set { _height = value; } }
        public double Width { get { return _width; } set { _width = value; } }
        public int Slot { get { return _slot; } set { _slot = value; } }
        public string EventType { get { return _eventType; } set { _eventType = value; } }
        public EventUITypes EventUIType { get { return _eventUIType; } set { _eventUIType = value; } }

        public string GoogleId { get { return _googleId; } set { _googleId = value; } }

        /// <summary>
        /// EventColor has no initializer, while EventTextColor starts as Colors.YellowGreen until
        /// set.
        /// </summary>
        public Color EventColor { get { return _eventbasecolor; } set { _eventbasecolor = value; } }
        public Color EventTextColor { get { return _eventtextcolor; } set { _eventtextcolor = value; } }
        public string TimeZoneName { get { return _timeZoneName; } set { _timeZoneName = value; } }

        public string Title { get { return _title; } set { _title = value; } }
        public string PrintTitle { get { return _printTitle; } set { _printTitle = value; } }
        /// <summary>
        /// The setter turns both null and empty input into string.Empty. Together with the field
        /// initializer, this property therefore never returns null, which lets Equals call
        /// UserEmailList.Equals without a null check.
        /// </summary>
        public string UserEmailList
        {
            get
            {
                return _userEmailList;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _userEmailList = string.Empty;
                }

                else
                {
                    _userEmailList = value;
                }
            }
        }

        public string Where { get { return _where; } set { _where = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        /// <summary>
        /// Equals compares Date_From and Date_To in full, time of day included. A new object holds
        /// the current calendar's minimum supported date in both until they are set.
        /// </summary>
        public DateTime Date_From { get { return _dateFrom; } set { _dateFrom = value; } }
        public DateTime Date_To { get { return _dateTo; } set { _dateTo = value; } }
        public DateTime Published { get { return _publishDate; } set { _publishDate = value; } }
        public DateTime Updated { get { return _updateDate; } set { _updateDate = value; } }

        public string TimeZone { get { return _timeZone; } set { _timeZone = value; } }
        public bool IsRecurecneChangedtoNone { get { return _isRecurecneChangedtoNone; } set { _isRecurecneChangedtoNone = value; } }
        public string ZoneOffset { get { return _timeZoneOffset; } set { _timeZoneOffset = value; } }

        /// <summary>
        /// Start and end times are kept as strings, separate from Date_From and Date_To. Nothing
        /// here keeps the two in step, and Equals ignores the time strings.
        /// </summary>
        public string Time_From
        {
            get { return _timeFrom; }
            set { _timeFrom = value; }
        }
        public string Time_To { get { return _timeTo; } set { _timeTo = value; } }
        /// <summary>
        /// _alarmRepeat has no initializer, so a new object reports DAILY, the first enum member,
        /// until Repeat is set. IsRecurring is an independent flag that this class never derives
        /// from Repeat.
        /// </summary>
        public Repetition Repeat { get { return _alarmRepeat; } set { _alarmRepeat = value; } }
        /// <summary>
        /// Reminder is a free string, not a ReminderBefore value; Equals compares it with the
        /// null-safe static string.Equals.
        /// </summary>
        public string Reminder { get { return _reminder; } set { _reminder = value; } }
        public string AlarmId { get { return _alarmId; } set { _alarmId = value; } }
        public bool IsRecurring { get { return _isRecurring; } set { _isRecurring = value; } }
        public bool IsEventForPrinting { get { return _isEventForPrinting; } set { _isEventForPrinting = value; } }

        /// <summary>
        /// The three sync flags are independent booleans, all false on a new object; this class
        /// neither sets nor clears them.
        /// </summary>
        public bool SyncToGCalNeeded { get { return _syncToGCalNeeded; } set { _syncToGCalNeeded = value; } }
        public bool SyncToWinCalNeeded { get { return _syncToWinCalNeeded; } set { _syncToWinCalNeeded = value; } }
        public bool SyncToAppCalNeeded { get { return _syncToAppCalNeeded; } set { _syncToAppCalNeeded = value; } }
        public string Uri { get { return _uri; } set { _uri = value; } }
        public bool IsAllDay { get { return _isAllDay; } set { _isAllDay = value; } }
        public string VistaCalendarId { get { return _vistaId; } set { _vistaId = value; } }
        /// <summary>
        /// Defaults to NewEvent (value 0) because _eventState has no initializer; EventUIType
        /// likewise starts as AllDayEvent (value 0).
        /// </summary>
        public EventStates EventState { get { return _eventState; } set { _eventState = value; } }


        #endregion

        #region Private patameters

        private string _id;
        private string _googleId;
        private string _vistaId;
        private long _eventTypeId = 0;
        private Color _eventbasecolor;
        private Color _eventtextcolor = Colors.YellowGreen;
        private string _title;
        private string _userEmailList = string.Empty;
        private string _where;
        private string _description;
        private DateTime _dateFrom;
        private DateTime _dateTo;

        private DateTime _dateOriginalStart;
        private DateTime _dateOriginalEnd;

        private string _timeFrom;
        private string _timeTo;
        private DateTime _publishDate;    //Eventcreation date = publish date
        private DateTime _updateDate;
        private string _timeZone;
        private string _timeZoneOffset;
        private bool _isRecurring;
        private bool _isEventForPrinting;
        private string _timeZoneName;
        private string _reminder;
        private string _uri;
        private bool _isAllDay = false;
        private Repetition _alarmRepeat;
        private string _eventType;
        private double _width;
        private int _slot;
        private EventUITypes _eventUIType;
        private EventStates _eventState;
        private string _alarmId;
        private bool _syncToGCalNeeded;
        private bool _syncToWinCalNeeded;
        private bool _syncToAppCalNeeded;
        private bool _isRecurecneChangedtoNone = false;

        private double _height;

        private string _eventColorForPrinting;
        private bool _isAllDayMultiDayEventForPrinting;
        private bool _isInDailyRepeatListForPrinting;
        private bool _isInWeeklyRepeatListForPrining;
        private bool _isInAllDayListForPrinting;
        private bool _isInMultiDayListForPrining;
        private bool _showHeaderTextForPrint;
        private bool _isTodaysEventForPrint;
        private bool _showRepeatHeaderForPrint;
        private bool _showAllDayHeaderForPrint;
        private bool _IsLastEventInList = false;
        private bool _IsFirstEventInList = false;
        public string _printTitle;
        private string _userEmailListWithAttachment = string.Empty;

        #endregion

        #region Public Enums

        /// <summary>
        /// Event Repetition enumeration
        /// </summary>
        public enum Repetition
        {
            DAILY,
            WEEKLY,
            MONTHLY,
            YEARLY,
            NONE
        }

        /// <summary>
        /// Event Reminder enumeration
        /// </summary>
        public enum ReminderBefore
        {
            /// <summary>
            /// Underlying values follow member order, not the numbers in the names: Minutes_0 is 0,
            /// Hours_1 is 8, OnDate is 18 and None is 19.
            /// </summary>
            Minutes_0,
            Minutes_5,
            Minutes_10,
            Minutes_15,
            Minutes_20,
            Minutes_25,
            Minutes_30,
            Minutes_45,
            Hours_1,
            Hours_2,
            Hours_3,
            Hours_4,
            Hours_12,
            Days_1,
            Days_2,
            Days_4,
            Weeks_1,
            Weeks_2,
            OnDate,
            None
        };

        /// <summary>
        /// Day enumeration used in repeated events
        /// </summary>
        public enum WeekDays { Sunday = 0, Monday = 1, Tuesday = 2, Wednesday = 3, Thursday = 4, Friday = 5, Saturaday = 6 };

        public enum EventUIShapes { Circular = 0, Rectangular };

        public enum EventUITypes { AllDayEvent = 0, SingleDayEvent = 1, MUltiDayEvent = 2, EventCount = 3 };

        public enum EventStates { NewEvent = 0, SavedEvent = 1 };


        #endregion




        /// <summary>
        /// Constructor
        /// </summary>
        public EventObject()
        {
            try
            {
                // The current culture's calendar minimum serves as the empty-date value for both
                // dates; for the Gregorian calendar this equals DateTime.MinValue.
                _dateFrom = System.Globalization.CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime;
                _dateTo = System.Globalization.CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime;
                // The time strings are that same minimum formatted with ToShortTimeString, so
                // their text depends on the current culture's time pattern.
                _timeFrom = System.Globalization.CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToShortTimeString();
                _timeTo = System.Globalization.CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToShortTimeString();
                _isRecurecneChangedtoNone = false;
                
            }
            catch(Exception ex)
            {
                // Any exception is logged and swallowed, so construction still completes, keeping
                // the fields already assigned and the initializer values for the rest.
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #region IEquatable Interface
        /// <summary>
        /// Equals method for IEquatable interface
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(EventObject other)
        {
            // The result starts false and becomes true only when every nested check passes, so a
            // failed check and an exception both return false.
            bool bIsEqual = false;
            try
            {
                // Static string.Equals compares by ordinal, case-sensitive, and treats two null
                // titles or two null descriptions as equal.
                if (string.Equals(Title, other.Title) && string.Equals(Description, other.Description))
                {
                    if (Date_From.Equals(other.Date_From))
                    {
                        if (Date_To.Equals(other.Date_To))
                        {
                            // Only the date parts are compared: two original ends on the same day,
                            // one at 09:00 and one at 17:00, count as equal.
                            if (DateOriginalEnd.Date.Equals(other.DateOriginalEnd.Date))
                            {
                                if (DateOriginalStart.Date.Equals(other.DateOriginalStart.Date))
                                {
                                    // EventTypeId and Repeat are value comparisons; Reminder uses
                                    // the null-safe static form.
                                    if (EventTypeId.Equals(other.EventTypeId) && Repeat.Equals(other.Repeat) && string.Equals(Reminder, other.Reminder))
                                    {
                                        // These three use instance Equals, so each receiver must
                                        // be non-null. UserEmailList always is; if other or
                                        // UserEmailListWithAttachment is null, the exception is
                                        // caught and logged below, and false is returned.
                                        if (IsAllDay.Equals(other.IsAllDay) && UserEmailList.Equals(other.UserEmailList) && UserEmailListWithAttachment.Equals(other.UserEmailListWithAttachment))
                                        {
                                            bIsEqual = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }            
            return bIsEqual;
        }
        #endregion

        #region IDisposable Members

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
        }
        #endregion
    }
}
