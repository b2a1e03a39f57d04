/*
 * Describes one note: when it was created, which of four kinds it is, and its text. A new note is
 * an ink note with empty text, stamped at the moment it is built.
 */
using System;

namespace BelreRio.Objects
{
    public class NoteObject
    {
        #region Public Enums
        public enum NoteType
        {
            Ink,
            Audio,
            Video,
            Snap
        };
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public NoteObject()
        {
            // DateTime.Now gives local time, so the stamp is the moment of construction in the
            // machine's time zone. Callers can overwrite it through NoteCreatedDate.
            _noteCreatedDate = DateTime.Now;
            _noteState = NoteType.Ink;
            _noteText = string.Empty;
        }

        #region Public parameters
        public DateTime NoteCreatedDate { get { return _noteCreatedDate; } set { _noteCreatedDate = value; } }
        public NoteType NoteState { get { return _noteState; } set { _noteState = value; } }
        public string NoteText { get { return _noteText; } set { _noteText = value; } }

        #endregion

        #region Private paremeters
        private DateTime _noteCreatedDate;
        private NoteType _noteState;
        private string _noteText;

        #endregion
    }
}
