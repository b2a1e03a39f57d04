/*
 * Data holder for a to-do list: identity, title and name, author, items, assigned users, created
 * and updated dates, last editor, on-screen position, scale and image, and trashed and SmartLet
 * flags. Each property reads or writes its backing field with no checks, so nulls, default dates
 * and any numbers are stored as given. Clone returns a shallow copy made by MemberwiseClone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace BelreRio.Objects
{
    /// <summary>
    /// Until set, ids are 0, strings, lists and the image are null, and both dates are
    /// DateTime.MinValue.
    /// </summary>
    public class ToDoListObject : ICloneable
    {
        int _intlistId;

        public double ScaleX
        {
            get { return _dblScaleX; }
            set { _dblScaleX = value; }
        }

        public double ScaleY
        {
            get { return _dblScaleY; }
            set { _dblScaleY = value; }
        }

        public ImageSource ListImage
        {
            get { return _listImage; }
            set { _listImage = value; }
        }

        public double PositionX
        {
            get { return _dblPositionX; }
            set { _dblPositionX = value; }
        }

        public double PositionY
        {
            get { return _dblPositionY; }
            set { _dblPositionY = value; }
        }

        public bool IsTrashed
        {
            get { return _boolIsTrashed; }
            set { _boolIsTrashed = value; }
        }

        int _intSmartLetlistId;
        
        string _strlistTitle;
     
        int _intAuthor;
       
        List<ToDoItemObject> _lstItemList;
       
        List<UserObject> _lstAssignTo;
       
        int _intEditedByUser;
     
        DateTime _listUpdatedDate;
        //for SmartLet only
       
        DateTime _listCreatedDate;
     
        string _strlistName;
        double _dblPositionX;
        double _dblPositionY;
        bool _boolIsTrashed;
        double _dblScaleX;
        double _dblScaleY;
        ImageSource _listImage;
        //to differ smartlet with smarttag
     
        bool _IsSmartLetExists;

        public int Id
        {
            get { return _intlistId; }
            set { _intlistId = value; }
        }
        /// <summary>
        /// Kept apart from Id; nothing in this class ties the two values together.
        /// </summary>
        public int SmartLetListId
        {
            get { return _intSmartLetlistId; }
            set { _intSmartLetlistId = value; }
        }


        public string Title
        {
            get { return _strlistTitle; }
            set { _strlistTitle = value; }
        }

        public string Name
        {
            get { return _strlistName; }
            set { _strlistName = value; }
        }

        public int Author
        {
            get { return _intAuthor; }
            set { _intAuthor = value; }
        }
        /// <summary>
        /// The getter hands out the stored list itself, so items added through it change this
        /// object, and it stays null unless a list was assigned.
        /// </summary>
        public List<ToDoItemObject> ItemList
        {
            get { return _lstItemList; }
            set { _lstItemList = value; }
        }
        /// <summary>
        /// As with ItemList, the same list instance is shared with whoever set or read it.
        /// </summary>
        public List<UserObject> AssignTo
        {
            get { return _lstAssignTo; }
            set { _lstAssignTo = value; }

        }
        public DateTime ListCreatedDate
        {
            get { return _listCreatedDate; }
            set { _listCreatedDate = value; }

        }
        public DateTime ListUpdatedDate
        {
            get { return _listUpdatedDate; }
            set { _listUpdatedDate = value; }
        }
        public int ListLastEditedByUser
        {
            get { return _intEditedByUser; }
            set { _intEditedByUser = value; }
        }
        /// <summary>
        /// Nothing here sets this flag from SmartLetListId; callers keep the two in step.
        /// </summary>
        public bool IsSmartLetExists
        {
            get { return _IsSmartLetExists; }
            set { _IsSmartLetExists = value; }
        }

        /// <summary>
        /// Value fields are copied, so setting Id or PositionX on the clone leaves the original
        /// alone, but adding an item to the clone's ItemList also shows in the original's, since
        /// both refer to one list.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
