/*
 * Holds one event category: an id, a title, fill and text colors stored as strings, a default flag
 * and a New, Saved or Deleted status. The constructor sets every string to empty and the status to
 * New, so a fresh object has no null fields.
 */
namespace BelreRio.Objects
{
    public class EventTypeObject
    {
        #region Public Enums
        public enum EventTypeStatus
        {
            New,
            Saved,
            Deleted
        };
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public EventTypeObject()
        {
            // Colors here are plain strings, unlike the Color values on EventObject; no parsing or
            // checking happens in this class.
            _id = string.Empty;
            _title = string.Empty;
            _eventColor = string.Empty;
            _isDefault = false;
            _status = EventTypeStatus.New;
            _eventTextColor = string.Empty;
        }

        #region Public parameters
        public string Id { get { return _id; } set { _id = value; } }
        public string Title { get { return _title; } set { _title = value; } }
        public string EventColor { get { return _eventColor; } set { _eventColor = value; } }
        public bool IsDefault { get { return _isDefault; } set { _isDefault = value; } }
        public EventTypeStatus Status { get { return _status; } set { _status = value; } }
        public string EventTextColor { get { return _eventTextColor; } set { _eventTextColor = value; } }

        #endregion

        #region Private paremeters
        private string _id = string.Empty;
        private string _title;
        private string _eventColor;
        private bool _isDefault;
        private EventTypeStatus _status;
        private string _eventTextColor;

        #endregion


    }
}
