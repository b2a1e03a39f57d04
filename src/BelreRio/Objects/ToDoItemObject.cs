/*
 * Holds one to-do item: a numeric id and author, a title, completion and trashed flags,
 * handwritten strokes, font name and colour as strings, and a display height. The constructor
 * zeroes the numbers, empties the strings, clears the flags and leaves the strokes null.
 */
using System.Windows.Ink;

namespace BelreRio.Objects
{
    public class ToDoItemObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ToDoItemObject()
        {
            _id = 0;
            _title = string.Empty;
            _itemCompletionStatus = false;
            _author = 0;
            // Strokes starts as null rather than as an empty StrokeCollection, so code that reads
            // it must check for null before counting or drawing the strokes.
            _strokes = null;
            _fontType = string.Empty;
            _fontColor = string.Empty;
            _itemHeight = 0;
            _isTrashed = false;
        }

        #region Public parameters
        public int Id { get { return _id; } set { _id = value; } }
        public string Title { get { return _title; } set { _title = value; } }
        public bool ItemCompletionStatus { get { return _itemCompletionStatus; } set { _itemCompletionStatus = value; } }
        public int Author { get { return _author; } set { _author = value; } }
        public StrokeCollection Strokes { get { return _strokes; } set { _strokes = value; } }
        public string FontType { get { return _fontType; } set { _fontType = value; } }
        public string FontColor { get { return _fontColor; } set { _fontColor = value; } }
        public double ItemHeight { get { return _itemHeight; } set { _itemHeight = value; } }
        /// <summary>
        /// IsTrashed only marks the item; nothing here removes the item or stops it from being
        /// completed.
        /// </summary>
        public bool IsTrashed { get { return _isTrashed; } set { _isTrashed = value; } }

        #endregion

        #region Private paremeters
        private int _id;
        private string _title;
        private bool _itemCompletionStatus;
        private int _author;
        private StrokeCollection _strokes;
        private string _fontType;
        private string _fontColor;
        private double _itemHeight;
        private bool _isTrashed;

        #endregion
    }
}
