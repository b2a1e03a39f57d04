/*
 * Holds one user's settings: identity and selection state, pen colour and size, font and note
 * background, mail address, default webcam, a family flag, an icon, an internet calendar's address
 * and sign-in, and further groups of mail settings, each with a user name, password, provider,
 * port and SSL flag. Every property is a plain get/set over its own field. Nothing is checked or
 * derived, and setting one property never changes another.
 */
using System.Windows.Media;

namespace BelreRio.Objects
{
    public class UserObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UserObject()
        {
            _id = string.Empty;
            _name = string.Empty;
            _penBrushColor = string.Empty;
            _fontFamily = string.Empty;
            _noteBackground = string.Empty;
            _email = string.Empty;
            _defaultWebCam = string.Empty;
            _internetCalendar = string.Empty;
            _internetCalUserName = string.Empty;
            _internetCalPassword = string.Empty;
            _calendarUserNameforMail = string.Empty;
            _calendarUserPassword = string.Empty;
            _calendarProvider = string.Empty;
            // Ports are stored as text, for example "25", so whoever opens a connection must parse
            // them and handle an empty or non-numeric value.
            _calendarPort = string.Empty;
            _userNameForMail = string.Empty;
            _password = string.Empty;
            _provider = string.Empty;
            _port = string.Empty;
        }

        #region Public parameters
        public string Id { get { return _id; } set { _id = value; } }
        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string PenBrushColor { get { return _penBrushColor; } set { _penBrushColor = value; } }
        /// <summary>
        /// PenSize has no range check, so zero (its starting value) and negative sizes are accepted
        /// as given.
        /// </summary>
        public double PenSize { get { return _penSize; } set { _penSize = value; } }
        public string FontFamily { get { return _fontFamily; } set { _fontFamily = value; } }
        public string NoteBackground { get { return _noteBackground; } set { _noteBackground = value; } }
        public string Email { get { return _email; } set { _email = value; } }
        public string DefaultWebCam { get { return _defaultWebCam; } set { _defaultWebCam = value; } }
        public bool IsFamily { get { return _isFamily; } set { _isFamily = value; } }
        /// <summary>
        /// Icon starts null because the constructor never assigns it, so code that shows it must
        /// expect null.
        /// </summary>
        public ImageSource Icon { get { return _icon; } set { _icon = value; } }
        /// <summary>
        /// Like IsSameAsCalendarSetting, this flag is only stored: setting it copies no addresses
        /// or credentials between groups of settings.
        /// </summary>
        public bool IsSameAsInternetCalendar { get { return _isSameAsInternetCalendar; } set { _isSameAsInternetCalendar = value; } }
        public string InternetCalendar { get { return _internetCalendar; } set { _internetCalendar = value; } }
        public string InternetCalUserName { get { return _internetCalUserName; } set { _internetCalUserName = value; } }
        public string InternetCalPassword { get { return _internetCalPassword; } set { _internetCalPassword = value; } }
        public string CalendarUserNameforMail { get { return _calendarUserNameforMail; } set { _calendarUserNameforMail = value; } }
        public string CalendarUserPassword { get { return _calendarUserPassword; } set { _calendarUserPassword = value; } }
        public string CalendarProvider { get { return _calendarProvider; } set { _calendarProvider = value; } }
        public string CalendarPort { get { return _calendarPort; } set { _calendarPort = value; } }
        /// <summary>
        /// These two flags are independent of IsNotesEmailSettingEnable and IsSSLEnable; changing
        /// one pair leaves the other pair as it was.
        /// </summary>
        public bool IsCalEmailSettingEnable { get { return _isCalEmailSettingEnable; } set { _isCalEmailSettingEnable = value; } }
        public bool IsCalSSLEnable { get { return _isCalSSLEnable; } set { _isCalSSLEnable = value; } }
        public string UserNameForMail { get { return _userNameForMail; } set { _userNameForMail = value; } }
        public string Password { get { return _password; } set { _password = value; } }
        public string Provider { get { return _provider; } set { _provider = value; } }
        public string Port { get { return _port; } set { _port = value; } }
        public bool IsSameAsCalendarSetting { get { return _isSameAsCalendarSetting; } set { _isSameAsCalendarSetting = value; } }
        public bool IsNotesEmailSettingEnable { get { return _isNotesEmailSettingEnable; } set { _isNotesEmailSettingEnable = value; } }
        public bool IsSSLEnable { get { return _isSSLEnable; } set { _isSSLEnable = value; } }

        #endregion

        #region Private paremeters
        private string _id;
        private bool _isSelected;
        private string _name;
        private string _penBrushColor;
        private double _penSize;
        private string _fontFamily;
        private string _noteBackground;
        private string _email;
        private string _defaultWebCam;
        private bool _isFamily;
        private ImageSource _icon;
        private bool _isSameAsInternetCalendar;
        private string _internetCalendar;
        private string _internetCalUserName;
        private string _internetCalPassword;
        private string _calendarUserNameforMail;
        private string _calendarUserPassword;
        private string _calendarProvider;
        private string _calendarPort;
        private bool _isCalEmailSettingEnable;
        private bool _isCalSSLEnable;
        private string _userNameForMail;
        private string _password;
        private string _provider;
        private string _port;
        private bool _isSameAsCalendarSetting;
        private bool _isNotesEmailSettingEnable;
        private bool _isSSLEnable;

        #endregion
    }
}
