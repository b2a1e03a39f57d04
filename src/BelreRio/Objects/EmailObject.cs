/*
 * Holds one mail item's content, typed as object so any value fits, with a selection flag. A new
 * instance starts with empty-string content and is not selected.
 */
namespace BelreRio.Objects
{
    public class EmailObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EmailObject()
        {
            _content = string.Empty;
            _isSelected = false;
        }

        #region Public parameters
        public object Content { get { return _content; } set { _content = value; } }
        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; } }

        #endregion

        #region Private paremeters
        private object _content;
        private bool _isSelected;

        #endregion
    }
}
