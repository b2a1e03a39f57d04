using System;
using System.Collections.Generic;
using LorvoVan.Common;
using System.Security.Cryptography;
using System.Net.Mail;
using BelreRio.Objects;


namespace BelreRio.Classes
{
    public class ToDoListClass
    {
        /// <summary>
        /// Values are handed to the data layer as they are; None is what GetAllToDoLists and
        /// GetTrashedLists pass, and PublishDate is what GetCorkBoardListsByCreationDate passes.
        /// </summary>
        public enum OrderBy {PublishDate = 0, UpdateDate = 1,None=2};

        /// <summary>
        /// Created with the class and shared by every method; apart from CurrentList, the class
        /// keeps no other state.
        /// </summary>
        BelreRio.DAL.ToDoList.ToDoInteraction objToDoInteraction = new BelreRio.DAL.ToDoList.ToDoInteraction();
        /// <summary>
        /// Null until assigned; SaveList hands whatever is here to the data layer without checking
        /// it.
        /// </summary>
        private BelreRio.Objects.ToDoListObject _currentList = null;

        public BelreRio.Objects.ToDoListObject CurrentList
        {
            get { return _currentList; }
            set { _currentList = value; }
        }
        #region Auto Increments for List and List Item ID's
            /// <summary>
            /// Has no catch, so a failure in the data layer reaches the caller as an exception.
            /// </summary>
            public int GetNewListID()
            {
                return (this.objToDoInteraction.GetNewListID());
            }


            public int GetNewListItemID()
            {
                return (this.objToDoInteraction.GetNewListItemID());
            }

        #endregion

        #region List Interactions
            /// <summary>
            /// A false result means either that the data layer returned false or that it threw and
            /// the exception was logged.
            /// </summary>
            public bool SaveListLocationSize(BelreRio.Objects.ToDoListObject objList)
            {
                try
                {
                    bool blnResult=this.objToDoInteraction.SaveListLocationSize(objList);
                    return blnResult;
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    return false;
                }
            }
            /// <summary>
            /// Unlike the save methods around it, this has no try/catch, so exceptions reach the
            /// caller.
            /// </summary>
            public void ChangeListTrashState(BelreRio.Objects.ToDoListObject List, bool TrashState) 
            {
                this.objToDoInteraction.ChangeListTrashState(List, TrashState);
            }
            /// <summary>
            /// Persists CurrentList, not a list passed in, so set CurrentList before calling.
            /// </summary>
            public bool SaveList(string strImagePathForSmartlet)
            {
                try
                {
                    return this.objToDoInteraction.SaveList(this._currentList, strImagePathForSmartlet);
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    return false;
                }
            }

            /// <summary>
            /// Makes the same data-layer call as SaveList but with an explicit list, so CurrentList
            /// is neither read nor changed.
            /// </summary>
            public bool SaveListImage(BelreRio.Objects.ToDoListObject List, string strImagePathForSmartlet)
            {
                try
                {
                    return this.objToDoInteraction.SaveList(List, strImagePathForSmartlet);
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    return false;
                }
            }



            public bool DeleteList(BelreRio.Objects.ToDoListObject List)
            {
                try
                {
                    return this.objToDoInteraction.DeleteList(List);
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    return false;
                }
            }

            /// <summary>
            /// Gets all the available lists which doesnt have Trashed status 
            /// with no Authour Filter and no orderby clause
            /// </summary>
            /// <returns>List of Lists</returns>
            public List<BelreRio.Objects.ToDoListObject> GetAllToDoLists()
            {
                // Passes not-trashed, author 0, OrderBy.None and count -1 through unchanged; the
                // out count is required by GetToDoLists but discarded here.
                int intListsNotFound = 0;
                return GetToDoLists(false, 0, ToDoListClass.OrderBy.None, -1, out intListsNotFound);
            }


        /// <summary>
        /// Gets all the available lists which doesnt have Trashed status 
        /// ordered by PublishDate
        /// </summary>
        /// <returns>List of Lists</returns>
        public List<BelreRio.Objects.ToDoListObject> GetCorkBoardListsByCreationDate()
        {
            int intListsNotFound = 0;
            // Differs from GetAllToDoLists only in passing OrderBy.PublishDate.
            return GetToDoLists(false, 0, ToDoListClass.OrderBy.PublishDate, -1, out intListsNotFound);
        }

        /// <summary>
        /// Same arguments as GetAllToDoLists except that TrashStatus is true.
        /// </summary>
        public List<BelreRio.Objects.ToDoListObject> GetTrashedLists()
            {
                int intListsNotFound = 0;
                return GetToDoLists(true, 0, ToDoListClass.OrderBy.None, -1, out intListsNotFound);
            }

            /// <summary>
            /// Gets available lists by trash status, author and order by clause
            /// </summary>
            /// <param name="TrashStatus">Whether need to include Trashed Lists</param>
            /// <param name="Author">User Id if need specific</param>
            /// <param name="OrderBy">Order by clause</param>
            /// <param name="Count">list items count to retrive per each list</param>
            /// <param name="intListsNotFound">To determine no of lists not found</param>
            /// <returns>List of Lists</returns>
            public List<BelreRio.Objects.ToDoListObject> GetToDoLists(bool TrashStatus, int Author, ToDoListClass.OrderBy OrderBy, int Count, out int intListsNotFound)
            {
                // Assigned first because an out parameter must be set on every path, including the
                // one where the call throws and null is returned.
                intListsNotFound = 0;

                try
                {
                    // This empty list is replaced by the data layer's result on the next line.
                    List<BelreRio.Objects.ToDoListObject> lstLists = new List<BelreRio.Objects.ToDoListObject>();
                    lstLists = this.objToDoInteraction.GetAllToDoLists(TrashStatus, Author, OrderBy, Count,out intListsNotFound);
                    return (lstLists);
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);

                }
                // Reached only after a logged exception, so null signals failure while an empty
                // list can only come from the data layer.
                return null;

            }

        #endregion

        #region List Item Interactions
        /// <summary>
        /// Returns null after logging if the data layer throws, which callers can tell apart from a
        /// list with no items.
        /// </summary>
        public List<BelreRio.Objects.ToDoItemObject> GetItems(int ListId)
            {
                try
                {
                    List<BelreRio.Objects.ToDoItemObject> lstListItems = new List<BelreRio.Objects.ToDoItemObject>();
                    lstListItems = this.objToDoInteraction.GetToDoItems(ListId);
                    return (lstListItems);
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                }
                return null;
            }
            /// <summary>
            /// Method to save List Items
            /// Will Come Out False If the Item is Not Saved SuccessFully
            /// </summary>
            /// <returns>True / False</returns>
            public bool SaveItem(BelreRio.Objects.ToDoItemObject ToDoItem,int listId)
            {
                try
                {
                    // The list ID is passed alongside the item rather than read from it.
                    bool blnResult = this.objToDoInteraction.SaveItem(ToDoItem,listId);
                    return blnResult;
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    return false;
                }
            }


            /// <summary>
            /// Has no catch, so a failure while updating the completion flag surfaces as an
            /// exception.
            /// </summary>
            public void UpdateCompletionStatus(int ItemID, bool CompletionStatus)
            {
                this.objToDoInteraction.UpdateCompletionStatus(ItemID, CompletionStatus);

            }
            /// <summary>
            /// Returns false both when the data layer reports failure and when it throws, with the
            /// exception logged in the second case.
            /// </summary>
            public bool DeleteItem(BelreRio.Objects.ToDoItemObject Item,int listId)
            {

                try
                {
                    bool blnResult = this.objToDoInteraction.DeleteItem(Item, listId);
                    return blnResult;
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    return false;
                }

            }

        #endregion

        #region List Email Address Interactions
            /// <summary>
            /// This and the two methods below forward directly without try/catch, so errors surface
            /// as exceptions, not as false or null.
            /// </summary>
            public bool DeleteEmailAddress(string strEmailAddress,int ListId)
            {
                return this.objToDoInteraction.DeleteEmailAddress(strEmailAddress,ListId);
            }

            public List<BelreRio.Objects.EmailObject> GetEmailAddresses(int ListId)
            {
                return this.objToDoInteraction.GetEmailAddresses(ListId);
            }

            public bool SaveEmailaddress(List<BelreRio.Objects.EmailObject> LstEmail,int ListId)
            {
                return this.objToDoInteraction.SaveEmailaddress(LstEmail,ListId);
            }
        #endregion

            public int GetListsCountForLastDay()
        {
            return(this.objToDoInteraction.GetListsCountForLastDay());
        }

        /// <summary>
        /// Hands the target path, the list and the stroke image string to the data layer and
        /// returns nothing, so failures surface only as exceptions.
        /// </summary>
        public void CreateSampleDataFile(string strXmlPath, ToDoListObject objList, string strListImageFromStroke)
        {
            this.objToDoInteraction.CreateSampleDataFile(strXmlPath, objList, strListImageFromStroke);
        }
    }
}
