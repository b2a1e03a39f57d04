#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Ink;
using System.Xml;
using System.Xml.XPath;

using BelreRio.Classes;
using BelreRio.CommonControls;
using BelreRio.DAL.Common;
using BelreRio.Objects;
using LorvoVan.Common;
using System.Windows;
using System.Windows.Documents;
using System.Globalization;

#endregion

namespace BelreRio.DAL.ToDoList
{
    /// <summary>
    /// Holds no per-call state of its own besides the helper reference. The only data shared
    /// between calls is the static document cache below, so every instance sees the same cached
    /// ListFile and any instance's save replaces it.
    /// </summary>
    public class ToDoInteraction
    {
        #region Instance Variables

        /// <summary>
        /// Singleton helper used for every file load, for the tag-existence checks and for date and
        /// position conversion. All file paths used here are static members of CommonDataFunctions,
        /// so two instances of this class always work on the same files.
        /// </summary>
        private CommonDataFunctions common = CommonDataFunctions.Instance;
        /// <summary>
        /// Cache of the ListFile document, shared by all instances. Each method here that saves
        /// ListFile assigns the document it just saved, and GetAllToDoLists reads list details from
        /// this cache rather than reloading the file. While it is null, GetAllToDoLists builds it
        /// from the sorted iterator on its first run.
        /// </summary>
        public static XmlDocument xmlToDoListDoument;
        #endregion Instance Variables

        #region To Do List Methods

        /// <summary>
        /// This function will save an instance of ToDoItemObject to the item database.
        /// </summary>
        /// <param name="ToDoItem">This is instance of ToDoItemObject</param>
        /// <param name="listId">This is the Id of the List which will get that item.</param>
        /// <returns>True if the item is added else false.</returns>
         private bool AddItem(ToDoItemObject ToDoItem, int listId)
        {
            bool Result;
            XmlDocument xdocListItem = null, xdocList = null;
            try
            {

                // Both the item file and the list file are loaded before anything is written. If
                // either cannot be loaded the method returns false and neither file has changed.
                xdocListItem = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
                xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);

                if (xdocListItem != null && xdocList != null)
                {
                    XmlElement xelemList = xdocList.DocumentElement;
                    XmlElement xelemItem = null;
                    XmlAttribute attrItemId;
                    XmlElement xelemRoot = xdocListItem.DocumentElement;

                    // Builds the Item record for the item file: the Id attribute from the object,
                    // and creation and update dates both set to the current time, so a new item
                    // starts with equal dates.
                    xelemItem = xdocListItem.CreateElement("Item");
                    attrItemId = xdocListItem.CreateAttribute("Id");
                    attrItemId.Value = ToDoItem.Id.ToString();
                    xelemItem.SetAttributeNode(attrItemId);
                    xelemItem.SetAttribute("ItemCreationDate", common.ConvertDateToString(DateTime.Now));
                    xelemItem.SetAttribute("ItemUpdationDate", common.ConvertDateToString(DateTime.Now));

                    // StrokeCollectionConverter turns the ink strokes into a string so they can
                    // sit as text inside the StrokeCollection tag; GetToDoItem uses ConvertFrom on
                    // the same converter to rebuild them.
                    StrokeCollectionConverter strokeconv = new StrokeCollectionConverter();
                    string strItemStrokes = strokeconv.ConvertToString(ToDoItem.Strokes);
                    // The tags are built as one markup string and parsed by the InnerXml
                    // assignment. Only the title passes through CommonDataFunctions.ModifyString;
                    // completion status, author, strokes, font type, font color and height are
                    // concatenated as they are, so each must already be valid element content or
                    // the assignment throws and the catch returns false.
                    xelemItem.InnerXml = "<Title>" + CommonDataFunctions.ModifyString(ToDoItem.Title) +
                        "</Title><CompletionStatus>" + ToDoItem.ItemCompletionStatus +
                        "</CompletionStatus><Author>" + Convert.ToString(ToDoItem.Author) +
                        "</Author><StrokeCollection>" + strItemStrokes +
                        "</StrokeCollection><FontType>" + ToDoItem.FontType +
                        "</FontType><FontColor>" + ToDoItem.FontColor +
                        "</FontColor><ItemHeight>" + ToDoItem.ItemHeight + "</ItemHeight>";

                    xelemRoot.AppendChild(xelemItem);

                    // The item file is saved before the list is looked up. If anything after this
                    // point throws, such as a listId with no List element, the catch returns false
                    // while the new Item record stays in ListItemFile without a reference from any
                    // list.
                    xdocListItem.Save(CommonDataFunctions.ListItemFile);

                    // The list is matched by its Id attribute; for listId 5 the path is
                    // /DataRoot/List[@Id='5'].
                    xelemList = xelemList.SelectSingleNode
                        ("/DataRoot/List[@Id='" + listId + "']") as XmlElement;


                    XmlElement xelem = xdocList.CreateElement("Item");
                    XmlAttribute attrIdNode = xdocList.CreateAttribute("Id");
                    attrIdNode.Value = ToDoItem.Id.ToString();
                    xelem.SetAttributeNode(attrIdNode);
                    xelemList.GetElementsByTagName("ToDoItems").Item(0).AppendChild(xelem);

                    xdocList.Save(CommonDataFunctions.ListFile);
                    // Keeps the static cache in step with the list file just written, so
                    // GetAllToDoLists sees the new reference.
                    xmlToDoListDoument = xdocList;
                    Result = true;
                }
                else
                {
                    Result = false;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                Result = false;
            }

            #endregion Catch

            return Result;
        }

        /// <summary>
        /// This function will update an item existing in the database.
        /// </summary>
        /// <param name="Item">This the item to be updated.</param>
        /// <param name="ListId">This is the id of the list in which the item belongs.</param>
        /// <returns>True if the items id updated.</returns>
        public bool SaveItem(ToDoItemObject Item, int ListId)
        {
            try
            {
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListItemFile);

                if (xdocList != null)
                {
                    XmlElement xelemRoot = xdocList.DocumentElement;
                    // The Item is looked up in ListItemFile by Id. An Id with no record falls
                    // through to AddItem at the end, so this method serves both as insert and as
                    // update.
                    xelemRoot = xelemRoot.SelectSingleNode
                        ("/DataRoot/Item[@Id='" + Item.Id + "']") as XmlElement;

                    if (xelemRoot != null)
                    {
                        XmlElementEx xelemItem = new XmlElementEx(xelemRoot);

                        // A trashed item is removed from both files through DeleteItem rather than
                        // updated. The result of DeleteItem is not checked, and this path still
                        // returns true.
                        if(Item.IsTrashed)
                        {
                            DeleteItem(Item, ListId);
                        }
                        else
                        {
                            // Author and the date attributes are not touched on this path, so an
                            // existing item keeps the author and dates it got in AddItem.
                            XmlNode node = null;

                            // Each content tag is overwritten when CheckTagExists reports it and
                            // appended when it does not, so records written before a tag existed
                            // gain it on their next save. The title goes through ModifyString here
                            // as it does in AddItem.
                            if (common.CheckTagExists("Title", xelemItem))
                            {
                                xelemItem.GetFirstElementByTagName
                                    ("Title").
                                        InnerXml = CommonDataFunctions.ModifyString(Item.Title);
                            }
                            else
                            {
                                node = xdocList.CreateElement("Title");
                                node.InnerXml = CommonDataFunctions.ModifyString(Item.Title);
                                xelemRoot.AppendChild(node);
                            }

                            // Completion status is stored as the bool's text, True or False, which
                            // GetToDoItem reads back with Convert.ToBoolean.
                            if (common.CheckTagExists("CompletionStatus", xelemItem))
                            {
                                xelemItem.GetFirstElementByTagName
                                    ("CompletionStatus").
                                        InnerXml = Item.ItemCompletionStatus.ToString();
                            }
                            else
                            {
                                node = xdocList.CreateElement("CompletionStatus");
                                node.InnerXml = Item.ItemCompletionStatus.ToString();
                                xelemRoot.AppendChild(node);
                            }

                            // Strokes are converted the same way as in AddItem, so GetToDoItem can
                            // decode items written by either method.
                            StrokeCollectionConverter strokeconv = new StrokeCollectionConverter();
                            string strItemStrokes = strokeconv.ConvertToString(Item.Strokes);

                            if (common.CheckTagExists("StrokeCollection", xelemItem))
                            {
                                xelemItem.GetFirstElementByTagName
                                    ("StrokeCollection").
                                    InnerXml = strItemStrokes;
                            }
                            else
                            {
                                node = xdocList.CreateElement("StrokeCollection");
                                node.InnerXml = strItemStrokes;
                                xelemRoot.AppendChild(node);
                            }

                            if (common.CheckTagExists("FontType", xelemItem))
                            {
                                xelemItem.GetFirstElementByTagName
                                    ("FontType").
                                    InnerXml = Item.FontType;
                            }
                            else
                            {
                                node = xdocList.CreateElement("FontType");
                                node.InnerXml = Item.FontType;
                                xelemRoot.AppendChild(node);
                            }

                            if (common.CheckTagExists("FontColor", xelemItem))
                            {
                                xelemItem.GetFirstElementByTagName
                                    ("FontColor").
                                    InnerXml = Item.FontColor;
                            }
                            else
                            {
                                node = xdocList.CreateElement("FontColor");
                                node.InnerXml = Item.FontColor;
                                xelemRoot.AppendChild(node);
                            }

                            if (common.CheckTagExists("ItemHeight", xelemItem))
                            {
                                xelemItem.GetFirstElementByTagName
                                    ("ItemHeight").
                                    InnerXml = Item.ItemHeight.ToString();
                            }
                            else
                            {
                                // When the ItemHeight tag is missing, the fixed text 62.0 is
                                // written instead of the item's height. This matches the value
                                // GetToDoItem returns for a record without the tag.
                                node = xdocList.CreateElement("ItemHeight");
                                node.InnerXml = "62.0";
                                xelemRoot.AppendChild(node);
                            }
                            // Only ListItemFile is saved on this path; the list file and the
                            // static cache are not touched, since an update changes no list
                            // reference.
                            xdocList.Save(CommonDataFunctions.ListItemFile);
                        }
                        return true;
                    }
                    else
                    {
                        // For an unknown Id, AddItem reloads both files, writes the record and
                        // attaches the Id reference under the list, and its result becomes this
                        // method's result.
                        return AddItem(Item, ListId);
                    }
                }
                else
                {
                    return false;
                }

            }
            #region Catch

            catch (Exception ex)
            {
                // Any exception, from loading, lookup, conversion or saving, is logged and
                // reported as false; changes made before the failure are not rolled back.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }

            #endregion Catch
        }

        /// <summary>
        /// This function will delete a specific item from the database.
        /// </summary>
        /// <param name="Item">This is an instance of ToDoItemObject to be deleted.</param>
        /// <param name="listId">This is the Id of the list from which the item is to be deleted.</param>
        /// <returns>True if the item is deleted or has no id.</returns>
        public bool DeleteItem(ToDoItemObject Item, int listId)
        {
            XmlElement itemElement = null, listElement = null;
            XmlDocument xdocList = null, xdocListItem = null;
            try
            {

                // Both files are loaded up front; if either is missing the method returns false
                // and nothing is removed.
                xdocListItem = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
                xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);

                if (xdocListItem != null && xdocList != null)
                {
                    XmlElement itemListElement = xdocList.DocumentElement;
                    itemElement = xdocListItem.DocumentElement;
                    XmlNode tempItemNode = null;
                    // The Id is kept as text because the reference loop below compares Id
                    // attribute strings, not numbers.
                    string strIdToBeDeleted = Item.Id.ToString();


                    // Id 0 is treated as an item that was never stored, so the call reports
                    // success without changing either file. DeleteList and DeleteSmartLetList rely
                    // on this when a list holds unsaved items.
                    if (Item.Id == 0)
                    {
                        return true;
                    }


                    tempItemNode = xdocListItem.SelectSingleNode
                        ("/DataRoot/Item[@Id='" + Item.Id + "']");


                    if (tempItemNode != null)
                    {
                        // The record is removed and the item file saved before the list is
                        // touched, so the item content is gone even if the reference cleanup below
                        // fails.
                        itemElement.RemoveChild(tempItemNode);

                        xdocListItem.Save(CommonDataFunctions.ListItemFile);


                        // The list is located only after the item file is saved, and the following
                        // steps depend on this lookup finding the list; a failure here reaches the
                        // catch and returns false.
                        listElement = itemListElement.SelectSingleNode
                        ("/DataRoot/List[@Id='" + listId + "']") as XmlElement;


                        XmlElementEx xlistelem = new XmlElementEx(listElement);
                        XmlNodeList itemList = xlistelem.GetFirstElementByTagName("ToDoItems").ChildNodes;
                        
                        for (int i = 0; i < itemList.Count; i++)
                        {
                            itemElement = itemList.Item(i) as XmlElement;
                            string strItemsId = itemElement.GetAttribute("Id");

                            if (strItemsId.CompareTo(strIdToBeDeleted) == 0)
                            {
                                XmlNode itemNode = xlistelem.GetFirstElementByTagName("ToDoItems").
                                    SelectSingleNode("Item[@Id='" + strItemsId + "']");
                                if (itemNode == null)
                                {
                                    break;
                                }
                                xlistelem.GetFirstElementByTagName("ToDoItems").
                                    RemoveChild(itemNode);

                                xdocList.Save(CommonDataFunctions.ListFile);
                                xmlToDoListDoument = xdocList;
                                break;
                            }
                        }

                        // True once the item record is gone, whether or not a reference was found
                        // under the list.
                        return true;
                    }

                    // False when ListItemFile holds no Item with this Id; the list file is left
                    // alone in that case.
                    return false;
                }
                else
                {
                    return false;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }

            #endregion Catch
        }

        /// <summary>
        /// This is a function to get a list of Items.
        /// </summary>
        /// <param name="ListId">This is the id of the list whose items are returnable</param>
        /// <returns>A list of ToDoItemObject</returns>
        public List<ToDoItemObject> GetToDoItems(int ListId)
        {
            try
            {
                // The item references are read from ListFile on disk, not from the static cache.
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
                XmlElement xelemList = null;

                if (xdocList != null)
                {
                    XmlElement xelemRoot = xdocList.DocumentElement;
                    xelemList = xelemRoot.SelectSingleNode
                        ("/DataRoot/List[@Id='" + ListId + "']") as XmlElement;

                    if (xelemList != null)
                    {
                        ToDoItemObject CurrentToDoItem = new ToDoItemObject();
                        List<ToDoItemObject> lstToDoItems = new List<ToDoItemObject>();

                        XmlNodeList xNodeItemList = xelemList.GetElementsByTagName(
                            "ToDoItems").Item(0).ChildNodes;

                        if (xNodeItemList != null)
                        {
                            int iNodeItemCount = xNodeItemList.Count;
                            // A list with no item references returns null rather than an empty
                            // list, so callers must handle both null and an empty result.
                            if (iNodeItemCount > 0)
                            {
                                
                                for (int i = 0; i < iNodeItemCount; i++)
                                {
                                    XmlElement xelemItem = xNodeItemList.Item(i) as XmlElement;
                                    string itemId = xelemItem.GetAttribute("Id");
                                    // Each reference triggers a separate GetToDoItem call that
                                    // reloads ListItemFile, so cost grows with the item count. A
                                    // reference whose record is missing or unreadable yields null
                                    // and is skipped, so the result can be shorter than the
                                    // reference count.
                                    CurrentToDoItem = GetToDoItem(Convert.ToInt32(itemId));
                                    if (CurrentToDoItem != null)
                                    {
                                        lstToDoItems.Add(CurrentToDoItem);
                                    }
                                }
                                return lstToDoItems;
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }

            #endregion Catch
        }

        /// <summary>
        /// This function is to update the CompletionStatus of an item
        /// </summary>
        /// <param name="ItemID">This is the id of the item to be updated.</param>
        /// <param name="CompletionStatus">This is the boolean value of CompletionStatus</param>
        public void UpdateCompletionStatus(int ItemID, bool CompletionStatus)
        {
            try
            {
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
                if (xdocList != null)
                {
                    XmlElement xelemItem = xdocList.DocumentElement;
                    // The item is found by Id in ListItemFile; only the CompletionStatus tag
                    // changes, and dates and other tags keep their values.
                    xelemItem = xelemItem.SelectSingleNode("/DataRoot/Item[@Id='" + ItemID + "']") as XmlElement;
                    if (xelemItem != null)
                    {
                        XmlElementEx xMain = new XmlElementEx(xelemItem);
                        // The text written is the bool's ToString, True or False, which
                        // GetToDoItem reads back with Convert.ToBoolean.
                        if (common.CheckTagExists("CompletionStatus", xMain))
                        {
                            xMain.GetFirstElementByTagName("CompletionStatus").InnerXml = CompletionStatus.ToString();
                        }
                        else
                        {
                            XmlNode node = xdocList.CreateElement("CompletionStatus");
                            node.InnerXml = CompletionStatus.ToString();
                            xelemItem.AppendChild(node);
                        }
                    }
                    // The file is saved even when no Item matched the Id, in which case its
                    // content is written back unchanged.
                    xdocList.Save(CommonDataFunctions.ListItemFile);
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                // Failures are only logged. The method returns nothing, so a caller cannot tell
                // whether the status was stored.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }

            #endregion Catch
        }


        /// <summary>
        /// This function will return an instance of ToDoItemObject with values pertaining to the Item ID.
        /// </summary>
        /// <param name="itemId">This is the Id of the item to be returned.</param>
        /// <returns>An instance of ToDoItemObject</returns>
        private ToDoItemObject GetToDoItem(int itemId)
        {
            try
            {
                // Every call reloads ListItemFile, so GetToDoItems and GetToDoList pay one file
                // load per item they resolve.
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
                XmlElement xelemItem = null;


                if (xdocList != null)
                {
                    XmlElement xelemRoot = xdocList.DocumentElement;
                    xelemItem = xelemRoot.SelectSingleNode
                        ("/DataRoot/Item[@Id='" + itemId + "']") as XmlElement;

                    if (xelemItem != null)
                    {
                        XmlElementEx xelemItemEx = new XmlElementEx(xelemItem);
                        ToDoItemObject item = new ToDoItemObject();

                        // Each field falls back to a default when its tag or attribute is absent:
                        // Id 0, empty title, familyID as author, false for completion. A value
                        // that fails to convert sends the whole item to the catch, which returns
                        // null, and the list readers then skip it.
                        item.Id = xelemItem.HasAttribute("Id") ?
                            Convert.ToInt32(xelemItem.GetAttribute("Id")) : 0;

                        item.Title = common.CheckTagExists("Title", xelemItemEx) ?
                            xelemItemEx.GetFirstElementByTagName("Title").InnerText != null ?
                            xelemItemEx.GetFirstElementByTagName("Title").InnerText : string.Empty : string.Empty;

                        // Author is parsed as an int with the current culture; when the tag is
                        // missing the item is attributed to CommonDataFunctions.familyID.
                        item.Author = common.CheckTagExists("Author", xelemItemEx) ?
                            xelemItemEx.GetFirstElementByTagName("Author").InnerText != null ?
                            Convert.ToInt32(xelemItemEx.GetFirstElementByTagName("Author").InnerText) : CommonDataFunctions.familyID : CommonDataFunctions.familyID;

                        item.ItemCompletionStatus = common.CheckTagExists("CompletionStatus", xelemItemEx) ?
                            xelemItemEx.GetFirstElementByTagName("CompletionStatus").InnerText != null ?
                            Convert.ToBoolean(xelemItemEx.GetFirstElementByTagName("CompletionStatus").InnerText) : false : false;

                        StrokeCollectionConverter strokeconv = new StrokeCollectionConverter();
                        System.Windows.Ink.StrokeCollection strkCollec = new System.Windows.Ink.StrokeCollection();

                        // A missing StrokeCollection tag gives null Strokes, not an empty
                        // collection, so code that draws the item must allow for null. A present
                        // tag is decoded from the string AddItem or SaveItem stored.
                        if (common.CheckTagExists("StrokeCollection", xelemItemEx) &&
                            xelemItemEx.GetFirstElementByTagName("StrokeCollection").InnerText != null)
                        {
                            strkCollec = (StrokeCollection)strokeconv.ConvertFrom(xelemItemEx.GetFirstElementByTagName
                                ("StrokeCollection").InnerText);
                            item.Strokes = strkCollec;
                        }
                        else
                        {
                            item.Strokes = null;
                        }

                        // Font type and color fall back to the current UserClass._FontFamily and
                        // UserClass._PenColor, so an item without these tags takes on whatever
                        // those statics hold at read time.
                        item.FontType = common.CheckTagExists("FontType", xelemItemEx) ?
                            xelemItemEx.GetFirstElementByTagName("FontType").InnerText != null ?
                            xelemItemEx.GetFirstElementByTagName("FontType").InnerText :
                            UserClass._FontFamily : UserClass._FontFamily;

                        item.FontColor = common.CheckTagExists("FontColor", xelemItemEx) ?
                            xelemItemEx.GetFirstElementByTagName("FontColor").InnerText != null ?
                            xelemItemEx.GetFirstElementByTagName("FontColor").InnerText :
                            UserClass._PenColor : UserClass._PenColor;

                        // ItemHeight has no separate empty check: a missing tag gives 62, and
                        // present text is parsed with the current culture, the same culture
                        // SaveItem and AddItem use when they turn the double into text.
                        item.ItemHeight = common.CheckTagExists("ItemHeight", xelemItemEx) ?
                            Convert.ToDouble(xelemItemEx.GetFirstElementByTagName("ItemHeight").InnerText) :
                            62;

                        return item;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }

            #endregion Catch
        }

        /// <summary>
        /// This function will return new item id if there is any items other wise it return 1.
        /// </summary>
        public int GetNewListItemID()
        {
            XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
            int newListItemID = 1;

            // -1 signals that the item file could not be loaded; callers must check for it before
            // using the value as an Id.
            if (xmlDoc == null)
            {
                return -1;
            }

            XmlElement xelemRoot = xmlDoc.DocumentElement;
            // The new Id is one more than the Id of the last Item in document order, not the
            // largest one. AddItem appends, so the last record is the newest. With items 1, 2 and
            // 5 in that order the result is 6; with no items it stays 1.
            XmlNodeList xNoteItemList = xelemRoot.SelectNodes("/DataRoot/Item");

            if (xNoteItemList != null && xNoteItemList.Count > 0)
            {
                XmlNode lastChildElement = xNoteItemList[xNoteItemList.Count - 1];
                // This method has no catch, so a last Item without an Id attribute, or with text
                // that is not an integer, throws to the caller.
                newListItemID = Convert.ToInt32(lastChildElement.Attributes["Id"].Value);
                newListItemID = newListItemID + 1;
            }
            return newListItemID;
        }


        /// <summary>
        /// This function will save the id and type of the recently opened list in the recent cache file.
        /// </summary>
        /// <param name="ToDoList"></param>
        public void SaveNotesInRecentCacheFile(ToDoListObject ToDoList)
        {
            // No exception handling here: load and save failures reach the caller.
            XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);

            if (xDoc != null)
            {
                XmlElement xElemRoot = xDoc.DocumentElement;
                XmlElement xUserElem = xDoc.DocumentElement;


                // Entries live under a User element with Id 1001. When the file has none, one is
                // created and appended to the root before the scan.
                xUserElem = xElemRoot.SelectSingleNode("/DataRoot/User[@Id='1001']") as XmlElement;

                if (xUserElem == null)
                {
                    xUserElem = xDoc.CreateElement("User");
                    XmlAttribute attrUserId = xDoc.CreateAttribute("Id");
                    attrUserId.Value = "1001";
                    xUserElem.SetAttributeNode(attrUserId);
                    xElemRoot.AppendChild(xUserElem);
                }

                XmlNodeList objectElemList = xUserElem.GetElementsByTagName("Object");
                bool IsNoteExists = false;
                if (objectElemList.Count > 0)
                {
                    for (int count = 0; count <= objectElemList.Count - 1; count++)
                    {
                        if (objectElemList.Item(count).Attributes["id"].Value == ToDoList.Id.ToString()
                            && objectElemList.Item(count).Attributes["type"].Value == "Todo")
                        {
                            IsNoteExists = true;
                        }
                    }
                }

                // The entry is appended only when no match was found, and the file is saved only
                // then, so a list already registered leaves the file untouched and no duplicates
                // accumulate.
                if (!IsNoteExists)
                {
                    XmlElement Objectelem = xDoc.CreateElement("Object");
                    XmlAttribute xAttObjectID = xDoc.CreateAttribute("id");
                    XmlAttribute xAttObjecttype = xDoc.CreateAttribute("type");
                    xAttObjectID.Value = ToDoList.Id.ToString();
                    xAttObjecttype.Value = "Todo";
                    Objectelem.SetAttributeNode(xAttObjectID);
                    Objectelem.SetAttributeNode(xAttObjecttype);
                    xUserElem.AppendChild(Objectelem);
                    xDoc.Save(CommonDataFunctions.RecentCacheFile);
                }
            }
        }
        /// <summary>
        /// This function is to save the image of the List in the list file.
        /// </summary>
        /// <param name="ToDoList"></param>
        public void SaveListImage(ToDoListObject ToDoList)
        {
            try
            {
                // Only ListFile is modified here; the image is stored as the text from
                // CommonDataFunctions.ImageToString, which GetToDoList turns back with
                // StringToImage.
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
                common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);

                // A null list object or a missing file skips all work silently, and so does an Id
                // with no List element below.
                if (xdocList != null && ToDoList != null)
                {
                    XmlElement xelemRoot = xdocList.DocumentElement;
                    xelemRoot = xelemRoot.SelectSingleNode
                        ("/DataRoot/List[@Id='" + ToDoList.Id + "']") as XmlElement;

                    if (xelemRoot != null)
                    {
                        XmlElementEx xMain = new XmlElementEx(xelemRoot);
                        // The ListImage tag is overwritten when present and appended when missing;
                        // other tags and attributes of the list stay as they are.
                        if (common.CheckTagExists("ListImage", xMain))
                        {
                            xMain.GetFirstElementByTagName("ListImage").
                                InnerXml = CommonDataFunctions.ImageToString(ToDoList.ListImage);
                        }
                        else
                        {
                            XmlNode node = xdocList.CreateElement("ListImage");
                            node.InnerXml = CommonDataFunctions.ImageToString(ToDoList.ListImage);
                            xelemRoot.AppendChild(node);
                        }
                        // After the save, the static cache is pointed at this document so
                        // GetAllToDoLists shows the new image.
                        xdocList.Save(CommonDataFunctions.ListFile);
                        xmlToDoListDoument = xdocList;
                    }
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                // Failures are only logged; the method returns nothing, so the caller cannot tell
                // whether the image was stored.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }

            #endregion Catch
        }
        /// <summary>
        /// This function will create a new file in the database or update an existing file with
        /// all the new values given in the To Do List object
        /// </summary>
        /// <param name="ToDoList">This is an instance of the ToDoListObject with all the values of the item to be saved.</param>
        /// <returns>True if the new file is created</returns>
        public bool SaveList(ToDoListObject ToDoList, string strListImageForSmartlet)
        {
            XmlDocument xdocList = null;
            try
            {
                // Returns false at once when ListFile cannot be loaded, before any SmartLet or
                // item work.
                xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
                if (xdocList == null)
                {
                    return false;
                }
                if (xdocList != null && ToDoList != null)
                {
                    XmlElement xelemRoot = xdocList.DocumentElement;
                    // A List element with this Id means update; no element means a new list is
                    // built in the else branch.
                    xelemRoot = xelemRoot.SelectSingleNode
                        ("/DataRoot/List[@Id='" + ToDoList.Id + "']") as XmlElement;

                    if (xelemRoot != null)
                    {
                        XmlElementEx xelemList = new XmlElementEx(xelemRoot);

                        // Position is written through ConvertPositionToString on this path, while
                        // the creation branch formats with en-US ToString directly; GetToDoList
                        // parses both attributes with en-US culture.
                        xelemRoot.SetAttribute("X", common.ConvertPositionToString(ToDoList.PositionX));
                        xelemRoot.SetAttribute("Y", common.ConvertPositionToString(ToDoList.PositionY));
                        // Only the update date is refreshed from the object; ListCreationDate
                        // keeps the value written when the list was created.
                        xelemRoot.SetAttribute("ListUpdationDate", common.ConvertDateToString(ToDoList.ListUpdatedDate));

                        XmlNode node = null;

                        if (common.CheckTagExists("Title", xelemList))
                        {
                            // A null title empties the Title tag on this path, while the append
                            // path below passes the title straight to ModifyString.
                            xelemList.GetFirstElementByTagName("Title").InnerXml =
                                ToDoList.Title == null ? string.Empty : CommonDataFunctions.ModifyString(ToDoList.Title);
                        }
                        else
                        {
                            node = xdocList.CreateElement("Title");
                            node.InnerXml = CommonDataFunctions.ModifyString(ToDoList.Title); 
                            xelemRoot.AppendChild(node);
                        }

                       

                        // LastUpdatedBy takes the object's ListLastEditedByUser as text, replacing
                        // any previous value.
                        if (common.CheckTagExists("LastUpdatedBy", xelemList))
                        {
                            xelemList.GetFirstElementByTagName("LastUpdatedBy").InnerXml = ToDoList.ListLastEditedByUser.ToString();
                        }
                        else
                        {
                            node = xdocList.CreateElement("LastUpdatedBy");
                            node.InnerXml = ToDoList.ListLastEditedByUser.ToString();
                            xelemRoot.AppendChild(node);
                        }

                        // Scales below 0.63 are raised to 0.63 on the passed object itself, so the
                        // caller sees the clamped value after the call: 0.5 becomes 0.63, 0.7 is
                        // kept. The en-US format keeps a dot as the decimal mark, matching the
                        // en-US parse in GetToDoList.
                        if (ToDoList.ScaleX < 0.63)
                        {
                            ToDoList.ScaleX = 0.63;
                        }
                        if (common.CheckTagExists("ScaleX", xelemList))
                        {
                            xelemList.GetFirstElementByTagName("ScaleX").InnerXml = ToDoList.ScaleX.ToString(new CultureInfo("en-US"));
                        }
                        else
                        {
                            node = xdocList.CreateElement("ScaleX");
                            node.InnerXml = ToDoList.ScaleX.ToString(new CultureInfo("en-US"));
                            xelemRoot.AppendChild(node);
                        }

                        // The same 0.63 lower bound applies to the vertical scale, also written
                        // back to the caller's object.
                        if (ToDoList.ScaleY < 0.63)
                        {
                            ToDoList.ScaleY = 0.63;
                        }
                        if (common.CheckTagExists("ScaleY", xelemList))
                        {
                            xelemList.GetFirstElementByTagName("ScaleY").InnerXml = ToDoList.ScaleY.ToString(new CultureInfo("en-US"));
                        }
                        else
                        {
                            node = xdocList.CreateElement("ScaleY");
                            node.InnerXml = ToDoList.ScaleY.ToString(new CultureInfo("en-US"));
                            xelemRoot.AppendChild(node);
                        }

                        // The image is stored through ImageToString here, unlike the SmartLet
                        // files, which receive the separate string parameter.
                        if (common.CheckTagExists("ListImage", xelemList))
                        {
                            xelemList.GetFirstElementByTagName("ListImage").InnerXml = CommonDataFunctions.ImageToString(ToDoList.ListImage);
                        }
                        else
                        {
                            node = xdocList.CreateElement("ListImage");
                            node.InnerXml = CommonDataFunctions.ImageToString(ToDoList.ListImage);
                            xelemRoot.AppendChild(node);
                        }

                        // The stored flag is forced to False while Common.IsRemovedFromSmartCenter
                        // is set; otherwise it follows the object. The same string then decides
                        // below whether any SmartLet file is written.
                        string strSmartLetValue = string.Empty;
                        if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter)
                        {
                            strSmartLetValue = "False";
                        }
                        else
                        {
                            strSmartLetValue = ToDoList.IsSmartLetExists.ToString();
                        }
                        if (common.CheckTagExists("IsSmartLetExists", xelemList))
                        {

                            xelemList.GetFirstElementByTagName("IsSmartLetExists").InnerXml = strSmartLetValue;
                        }
                        else
                        {
                            node = xdocList.CreateElement("IsSmartLetExists");
                            node.InnerXml = strSmartLetValue;
                            xelemRoot.AppendChild(node);
                        }
                        // ListFile must be saved before the SmartLet and item steps, because
                        // CreateSampleDataFile, SaveItem and AddItem each reload ListFile from
                        // disk and save it again; saving this copy after them would overwrite
                        // their changes.
                        xdocList.Save(CommonDataFunctions.ListFile);
                        xmlToDoListDoument = xdocList;
                        // SmartLet files are written only when the stored flag is true and
                        // Common.IsNewSmartLetFileNeeded is false; otherwise only ListFile and the
                        // items are saved.
                        if (!string.IsNullOrEmpty(strSmartLetValue) && strSmartLetValue.ToLowerInvariant() == "true")
                        {
                            try
                            {
                                if (!BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded)
                                {
                                    FileStream fs = null;
                                    StreamWriter sw = null;
                                    try
                                    {
                                        // The per-list file is NoteList_ plus the Id plus .xml in
                                        // the SmartLet folder, so list 4 uses NoteList_4.xml. When
                                        // it does not exist it is created and seeded with
                                        // CreateSampleDataRoot before CreateSampleDataFile loads
                                        // and fills it.
                                        string strSmartLetFile = CommonDataFunctions.strSmartLetPath + "\\NoteList_" +
                                                                ToDoList.Id + ".xml";
                                        if (!File.Exists(strSmartLetFile))
                                        {
                                            fs = new FileStream(strSmartLetFile, FileMode.Create);
                                            sw = new StreamWriter(fs);
                                            sw.Write(CommonDataFunctions.CreateSampleDataRoot());
                                            // Closing the writer flushes the seed text to disk
                                            // before CreateSampleDataFile loads the same path; the
                                            // finally block then closes the writer and stream
                                            // again if they are set.
                                            sw.Close();
                                        }
                                        // CreateSampleDataFile updates the per-list file, the
                                        // shared ListSmartLetFile and the IsSmartLetExists tag in
                                        // ListFile. Any exception from it or from seeding is
                                        // discarded by the empty catch below without logging.
                                        CreateSampleDataFile(strSmartLetFile, ToDoList, strListImageForSmartlet);
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                        if (sw != null)
                                        {
                                            sw.Close();
                                            sw = null;
                                        }
                                        if (fs != null)
                                        {
                                            fs.Close();
                                            fs = null;
                                        }

                                    }
                                    // The shared ListSmartLetFile is updated once more here. When
                                    // CreateSampleDataFile already added the list, this call finds
                                    // it under Collection and takes the update branch.
                                    // SaveListXMLForSmartlet saves the document itself, and the
                                    // Save after it writes the same document again.
                                    XmlDocument xSmartletdoc = common.LoadXMLFile(CommonDataFunctions.ListSmartLetFile);
                                    if (xSmartletdoc != null && ToDoList != null)
                                    {
                                        SaveListXMLForSmartlet( xSmartletdoc, ToDoList, CommonDataFunctions.ListSmartLetFile,strListImageForSmartlet);
                                        xSmartletdoc.Save(CommonDataFunctions.ListSmartLetFile);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                            }
                        }
                        // Items are saved after the list so that AddItem, reached through
                        // SaveItem, finds the list element on disk. SaveItem deletes trashed
                        // items, adds unknown Ids and updates the rest. Any failed item makes the
                        // result false, but the list record and the other items are already
                        // written.
                        bool allItemsSaved = true;

                        int itemCount = ToDoList.ItemList.Count;

                        if (itemCount > 0)
                        {
                            for (int i = 0; i < itemCount; i++)
                            {
                                bool itemSaved = SaveItem(ToDoList.ItemList[i], ToDoList.Id);
                                if (itemSaved == false)
                                {
                                    allItemsSaved = false;
                                }
                            }
                        }
                        if (allItemsSaved == true)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Creation branch: a new List element is appended to the root with the
                        // object's Id, so GetNewListID, which reads the last List, will return one
                        // more than this Id next time.
                        XmlElement xNode = xdocList.DocumentElement;
                        XmlElement xlist = xdocList.CreateElement("List");
                        XmlAttribute attrId = xdocList.CreateAttribute("Id");
                        attrId.Value = ToDoList.Id.ToString();
                        xlist.SetAttributeNode(attrId);

                        // Both position attributes use en-US formatting, which GetToDoList parses
                        // back with the same culture.
                        xlist.SetAttribute("X", ToDoList.PositionX.ToString(new CultureInfo("en-US")));
                        xlist.SetAttribute("Y", ToDoList.PositionY.ToString(new CultureInfo("en-US")));
                        xlist.SetAttribute("ListCreationDate", common.ConvertDateToString(ToDoList.ListCreatedDate));
                        xlist.SetAttribute("ListUpdationDate", common.ConvertDateToString(ToDoList.ListUpdatedDate));


                        // Same rule as the update branch: the SmartLet flag is stored as False
                        // while Common.IsRemovedFromSmartCenter is set, otherwise it follows the
                        // object.
                        string isSmartLetExists = string.Empty;
                        if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter)
                        {
                            isSmartLetExists = "False";
                        }
                        else
                        {
                            isSmartLetExists = ToDoList.IsSmartLetExists.ToString();
                        }
                        // The new record's tags are built as one markup string; only the title
                        // passes through ModifyString, the rest are inserted as they are. Unlike
                        // the update branch, scales are not clamped here and IsTrashed is written
                        // from the object.
                        xlist.InnerXml = "<Title>" +
                            CommonDataFunctions.ModifyString(ToDoList.Title) + "</Title><Author>" +
                            ToDoList.Author + "</Author><LastUpdatedBy>" +
                            ToDoList.ListLastEditedByUser + "</LastUpdatedBy><IsTrashed>" +
                            ToDoList.IsTrashed + "</IsTrashed><ScaleX>" +
                            ToDoList.ScaleX.ToString(new CultureInfo("en-US")) + "</ScaleX><ScaleY>" +
                            ToDoList.ScaleY.ToString(new CultureInfo("en-US")) + "</ScaleY><ListImage>" +
                            CommonDataFunctions.ImageToString(ToDoList.ListImage) + "</ListImage><IsSmartLetExists>" +
                            isSmartLetExists + "</IsSmartLetExists>";

                        XmlNode node = xdocList.CreateElement("ToDoItems");

                        int itemCount = ToDoList.ItemList.Count;

                        xlist.AppendChild(node);
                        xNode.AppendChild(xlist);
                        
                        // As in the update branch, the new list must be on disk before AddItem
                        // runs, because AddItem reloads ListFile and looks the list up by Id.
                        xdocList.Save(CommonDataFunctions.ListFile);
                        xmlToDoListDoument = xdocList;
                        // The SmartLet steps below repeat the update branch: seed the per-list
                        // file if missing, fill it through CreateSampleDataFile, then refresh the
                        // shared ListSmartLetFile.
                        if (!string.IsNullOrEmpty(isSmartLetExists) && isSmartLetExists.ToLowerInvariant() == "true")
                        {
                            try
                            {
                                if (!BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded)
                                {
                                    FileStream fs = null;
                                    StreamWriter sw = null;
                                    try
                                    {
                                        string strSmartLetFile = CommonDataFunctions.strSmartLetPath + "\\NoteList_" +
                                                                ToDoList.Id + ".xml";
                                        if (!File.Exists(strSmartLetFile))
                                        {
                                            fs = new FileStream(strSmartLetFile, FileMode.Create);
                                            sw = new StreamWriter(fs);
                                            sw.Write(CommonDataFunctions.CreateSampleDataRoot());
                                            sw.Close();
                                        }
                                        CreateSampleDataFile(strSmartLetFile, ToDoList, strListImageForSmartlet);
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                        if (sw != null)
                                        {
                                            sw.Close();
                                            sw = null;
                                        }
                                        if (fs != null)
                                        {
                                            fs.Close();
                                            fs = null;
                                        }

                                    }

                                    XmlDocument xSmartletdoc = common.LoadXMLFile(CommonDataFunctions.ListSmartLetFile);
                                    if (xSmartletdoc != null && ToDoList != null)
                                    {
                                        SaveListXMLForSmartlet( xSmartletdoc, ToDoList,CommonDataFunctions.ListSmartLetFile,strListImageForSmartlet);
                                        xSmartletdoc.Save(CommonDataFunctions.ListSmartLetFile);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                            }
                        }
                        bool allItemsSaved = true;

                        if (itemCount > 0)
                        {
                            for (int i = 0; i < itemCount; i++)
                            {
                                // Only items that are not trashed and have an Id above zero are
                                // added. AddItem is called directly, without checking the item
                                // file for an existing record with that Id.
                                if (!ToDoList.ItemList[i].IsTrashed && ToDoList.ItemList[i].Id>0)
                                {
                                    bool itemSaved = AddItem(ToDoList.ItemList[i], ToDoList.Id);
                                    if (itemSaved == false)
                                    {
                                        allItemsSaved = false;
                                    }
                                }
                                
                               
                            }
                        }
                        // Only new lists are registered in the recent cache file; this runs after
                        // the items and its outcome does not affect the return value.
                        SaveNotesInRecentCacheFile(ToDoList);
                        if (allItemsSaved == true)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {

                    return false;
                }
            }
            #region Catch

            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }

            #endregion Catch
        }

        /// <summary>
        /// This function will delete the List from the database if the list exists.
        /// </summary>
        /// <param name="List">This is the same List which is to be deleted</param>
        /// <returns>True if the list is deleted.</returns>
        public bool DeleteList(ToDoListObject List)
        {
            XmlDocument xdocList = null;
            try
            {
                // Returns false at once when ListFile cannot be loaded, before any item is
                // touched.
                xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
                if (xdocList == null)
                {
                    return false;
                }
                XmlElement xelemRoot = xdocList.DocumentElement;
                XmlNode tempListNode = null;
                // The list must exist in ListFile; an unknown Id returns false without deleting
                // items or cache entries.
                tempListNode = xdocList.SelectSingleNode
                ("/DataRoot/List[@Id='" + List.Id + "']");



                if (tempListNode != null)
                {
                    bool allItemsDeleted = true;

                    // Each item goes through DeleteItem, which loads and saves ListItemFile and
                    // ListFile by itself. The document loaded above was read before those saves,
                    // but removing the whole List element below drops its references anyway.
                    int itemCount = List.ItemList.Count;

                    if (itemCount > 0)
                    {
                        for (int i = 0; i < itemCount; i++)
                        {
                            bool itemDeleted = DeleteItem(List.ItemList[i], List.Id);
                            if (itemDeleted == false)
                            {
                                allItemsDeleted = false;
                            }
                        }
                    }
                    // If any item delete failed, the list record is kept and false is returned;
                    // items already deleted stay deleted.
                    if (allItemsDeleted == true)
                    {
                        xelemRoot.RemoveChild(tempListNode);
                        xdocList.Save(CommonDataFunctions.ListFile);
                        xmlToDoListDoument = xdocList;
                        XmlDocument xdoc = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);
                        XmlElement xElemRoot = xdoc.DocumentElement;
                        XmlElement xUserElem = xdoc.DocumentElement;
                        xUserElem = xElemRoot.SelectSingleNode("/DataRoot/User[@Id='1001']") as XmlElement;
                        XmlElement Objectelem = xdoc.DocumentElement;
                            Objectelem = xElemRoot.SelectSingleNode("/DataRoot/User/Object[@id='" + List.Id + "' and @type='Todo']") as XmlElement;
                            if (Objectelem != null)
                            {
                                xUserElem.RemoveChild(Objectelem);
                                xdoc.Save(CommonDataFunctions.RecentCacheFile);
                            }
                        // True means the list record is gone from ListFile; the cache entry is
                        // removed only when one was found.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }

            #endregion Catch
        }


        /// <summary>
        /// Removes a list's SmartLet data: four files named by the list Id, then the List element
        /// in ListSmartLetFile, with the list's items passed through DeleteItem first.
        /// </summary>
        public bool DeleteSmartLetList(ToDoListObject List)
        {
            try
            {
                // File deletion has its own try, so a failure is logged and the XML cleanup below
                // still runs; deletions after the failing one in this block are skipped.
                try
                {
                    // The files are NoteList_ plus the Id with .smartlet, .xml and .XRes
                    // extensions in the SmartLet folder, and ImageList_ plus the Id with .jpg in
                    // the image folder. File.Exists guards each delete, so absent files are passed
                    // over.
                    string notesPath = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + List.Id + ".smartlet";
                    if (!string.IsNullOrEmpty(notesPath) && File.Exists(notesPath))
                    {
                        File.Delete(notesPath);
                    }

                    string strXmlFile = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + List.Id + ".xml";
                    if (!string.IsNullOrEmpty(strXmlFile) && File.Exists(strXmlFile))
                    {
                        File.Delete(strXmlFile);
                    }

                    string strXDataFile = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + List.Id + ".XRes";
                    if (!string.IsNullOrEmpty(strXDataFile) && File.Exists(strXDataFile))
                    {
                        File.Delete(strXDataFile);
                    }

                    string strImageFile = CommonDataFunctions.strSmartLetImagePath + "\\ImageList_" + List.Id + ".jpg";
                    if (!string.IsNullOrEmpty(strImageFile) && File.Exists(strImageFile))
                    {
                        File.Delete(strImageFile);
                    }
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                }
               

                // A missing ListSmartLetFile returns false after the files above have already been
                // deleted.
                XmlDocument xdocListSmartLet = common.LoadXMLFile(CommonDataFunctions.ListSmartLetFile);

                if (xdocListSmartLet == null)
                {
                    return false;
                }

                XmlElement xelemRootSmartLet = xdocListSmartLet.DocumentElement;
                XmlNode tempListNodeSmartLet = null;

                // The List is looked up directly under DataRoot in the shared SmartLet file; an Id
                // not found there returns false.
                tempListNodeSmartLet = xdocListSmartLet.SelectSingleNode
                            ("/DataRoot/List[@Id='" + List.Id + "']");

                if (tempListNodeSmartLet != null)
                {
                    bool allItemsDeleted = true;

                    int itemCount = List.ItemList.Count;

                    if (itemCount > 0)
                    {
                        for (int i = 0; i < itemCount; i++)
                        {
                            // DeleteItem works on ListItemFile and ListFile, not on the SmartLet
                            // file, so these calls also remove the list's items from the main
                            // data.
                            bool itemDeleted = DeleteItem(List.ItemList[i], List.Id);
                            if (itemDeleted == false)
                            {
                                allItemsDeleted = false;
                            }
                        }
                    }


                    // The List element is removed from the SmartLet file only when every item
                    // delete succeeded; otherwise the method returns false and leaves it.
                    if (allItemsDeleted == true)
                    {
                        xelemRootSmartLet.RemoveChild(tempListNodeSmartLet);
                        xdocListSmartLet.Save(CommonDataFunctions.ListSmartLetFile);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// This function will delete the SmartLet xml and image files of a list.
        /// </summary>
        /// <param name="Id"></param>
        public void DeleteSmartLetListAfterLaunch(int Id)
        {
            try
            {
                // Only the per-list xml file and the list image are removed here; the .smartlet
                // and .XRes files and the shared ListSmartLetFile are left as they are.
                string strXmlFile = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + Convert.ToString(Id) + ".xml";
               
                    if (!string.IsNullOrEmpty(strXmlFile) && File.Exists(strXmlFile))
                    {
                        File.Delete(strXmlFile);
                    }
                    // Image deletion has its own empty catch, so a failure there is neither logged
                    // nor reported; only a failure on the xml file reaches the log.
                    try
                    {
                        string strImageFile = CommonDataFunctions.strSmartLetImagePath + "\\ImageList_" + Id + ".jpg";
                        if (!string.IsNullOrEmpty(strImageFile) && File.Exists(strImageFile))
                        {
                            File.Delete(strImageFile);
                        }
                    }
                    catch
                    {
                    }
                
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// This function will return the lists matching the trash state and author, sorted by the given date.
        /// </summary>
        /// <param name="TrashStatus">The trash state of the lists to be returned</param>
        /// <param name="Author">The author of the lists, 0 for all authors</param>
        /// <param name="OrderBy">The date the lists are sorted by</param>
        /// <param name="Count">The maximum number of lists, -1 for all</param>
        /// <param name="intListsNotFound">The number of lists that could not be read</param>
        /// <returns>A list of ToDoListObject</returns>
        public List<ToDoListObject> GetAllToDoLists(bool TrashStatus, int Author,
        ToDoListClass.OrderBy OrderBy, int Count, out int intListsNotFound)
        {
            // Set before the try so the out parameter is assigned even when the method ends in the
            // catch and returns null.
            intListsNotFound = 0;
            try
            {
                List<ToDoListObject> lstLists = new List<ToDoListObject>();
                string strOrder = string.Empty;
                int CountOfLists = 0;
                // OrderBy picks the attribute to sort on; any value other than UpdateDate and
                // PublishDate leaves the sort key empty.
                if (OrderBy == ToDoListClass.OrderBy.UpdateDate)
                {
                    strOrder = "@ListUpdationDate";
                }
                else if (OrderBy == ToDoListClass.OrderBy.PublishDate)
                {
                    strOrder = "@ListCreationDate";
                }

                // Lists come back sorted ascending on the chosen date attribute, compared as
                // numbers, so the result order depends on the text form ConvertDateToString
                // produces.
                XPathNodeIterator xpIterator = common.GetSortedList(CommonDataFunctions.ListFile,
                    strOrder, XmlSortOrder.Ascending, XmlDataType.Number);
                // While the cache is null it is built from the iterator's current node before the
                // first MoveNext; after that it holds whatever document the last ListFile save in
                // this class assigned.
                if (xmlToDoListDoument == null)
                {
                    xmlToDoListDoument = new XmlDocument();
                    xmlToDoListDoument.InnerXml = xpIterator.Current.InnerXml;
                }

                while (xpIterator.MoveNext())
                {
                   // List details come from the cached document, not from the file the iterator
                   // read, while item contents still come from ListItemFile through GetToDoItem.
                   // ItemCount -1 asks for all items.
                   ToDoListObject List = this.GetToDoList(Convert.ToInt32(xpIterator.Current.GetAttribute("Id", "")), -1, xmlToDoListDoument);

                   if (List != null)
                   {
                       // Trash state is matched by comparing lowercased bool strings, which gives
                       // the same result as comparing the two bools.
                       if (TrashStatus.ToString().ToLower() == List.IsTrashed.ToString().ToLower())
                       {
                           // Convert.ToString of an int is never empty, so the test reduces to
                           // Author being 0, meaning any author, or equal to the list's author.
                           if (Convert.ToString(Author) == string.Empty || Author == 0 || (Convert.ToString(Author) != string.Empty && Author != 0 && Author == List.Author))
                           {
                               // Count -1 means no limit. Otherwise matching lists are added until
                               // Count of them are taken, then the scan stops: with Count 2, the
                               // third matching list ends the loop. Lists filtered out by trash
                               // state or author are not counted.
                               if (Count == -1 || CountOfLists != Count)
                               {
                                   lstLists.Add(List);
                                   CountOfLists++;
                               }
                               else
                               {
                                   break;
                               }
                           }
                       }
                   }
                   else
                   {
                       // Ids that do not resolve to a readable list are counted for the caller
                       // instead of stopping the scan.
                       intListsNotFound++;
                   }
                }
                return lstLists;
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                // On any exception the caller gets null, not a partial list; intListsNotFound
                // keeps the count reached so far.
                return null;
            }

            #endregion Catch
        }

        /// <summary>
        /// This function will return an istance of To Do List Object with values corresponding to ListId
        /// </summary>
        /// <param name="ListId">This is the Id of the list to be returned</param>
        /// <param name="ItemCount">This is the number of Items to be returnable in the ToDoListObject</param>
        /// <param name="xdocList">The list document to read from; the list file is loaded if it is empty</param>
        /// <returns>An instance of ToDoListObject</returns>
        private ToDoListObject GetToDoList(int ListId, int ItemCount, XmlDocument xdocList)
        {
            try
            {
                // Uses the given document, normally the static cache, and loads ListFile only when
                // it is null or has no root element.
                if (xdocList == null || xdocList.DocumentElement == null)
                {
                    xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
                }
                if (xdocList == null)
                {
                    return null;
                }
                XmlElement xelemRoot = xdocList.DocumentElement;

                xelemRoot = xelemRoot.SelectSingleNode
                    ("/DataRoot/List[@Id='" + ListId + "']") as XmlElement;

                if (xelemRoot != null)
                {
                    XmlElementEx xMain = new XmlElementEx(xelemRoot);
                    ToDoListObject List = new ToDoListObject();
                    ToDoItemObject TodoItem = new ToDoItemObject();

                    List<ToDoItemObject> lstTodoItems = new List<ToDoItemObject>();

                    List.Id = xelemRoot.HasAttribute("Id") ?
                        Convert.ToInt32(xelemRoot.GetAttribute("Id")) : 0;
                    // The name is derived from the Id: Id 12 gives List12.
                    List.Name = "List" + List.Id;

                    List.Title = common.CheckTagExists("Title", xMain) ?
                        xMain.GetFirstElementByTagName("Title").InnerText != null ?
                        xMain.GetFirstElementByTagName("Title").InnerText : string.Empty : string.Empty;

                    // Author is parsed as an int and defaults to CommonDataFunctions.familyID. A
                    // value that fails to convert anywhere in this mapping sends the whole list to
                    // the catch and null.
                    List.Author = common.CheckTagExists("Author", xMain) ?
                        xMain.GetFirstElementByTagName("Author").InnerText != null ?
                        Convert.ToInt32(xMain.GetFirstElementByTagName("Author").InnerText) : CommonDataFunctions.familyID : CommonDataFunctions.familyID;

                    // Positions are parsed with en-US culture, so stored text such as 120.5 reads
                    // the same under any system locale; a missing attribute gives 0.
                    List.PositionX = xelemRoot.HasAttribute("X") ?
                        Convert.ToDouble(xelemRoot.GetAttribute("X"), new CultureInfo("en-US")) : 0d;

                    List.PositionY = xelemRoot.HasAttribute("Y") ?
                        Convert.ToDouble(xelemRoot.GetAttribute("Y"), new CultureInfo("en-US")) : 0d;

                    // A missing scale tag, or stored text exactly 0.24, yields 0.65; any other
                    // text is parsed with en-US culture, so 0.8 reads as 0.8.
                    List.ScaleX = common.CheckTagExists("ScaleX", xMain) ?
                        xMain.GetFirstElementByTagName("ScaleX").InnerText != null &&
                        xMain.GetFirstElementByTagName("ScaleX").InnerText != "0.24" ?
                        Convert.ToDouble(xMain.GetFirstElementByTagName("ScaleX").InnerText,
                        new CultureInfo("en-US")) : 0.65 : 0.65;

                    List.ScaleY = common.CheckTagExists("ScaleY", xMain) ?
                        xMain.GetFirstElementByTagName("ScaleY").InnerText != null &&
                        xMain.GetFirstElementByTagName("ScaleY").InnerText != "0.24" ?
                        Convert.ToDouble(xMain.GetFirstElementByTagName("ScaleY").InnerText,
                        new CultureInfo("en-US")) : 0.65 : 0.65;

                    // Missing date attributes default to the current time at read, so such a list
                    // looks freshly created and updated.
                    List.ListCreatedDate = xelemRoot.HasAttribute("ListCreationDate") ?
                        common.ConvertStringToDate(xelemRoot.GetAttribute("ListCreationDate")) : DateTime.Now;

                    List.ListUpdatedDate = xelemRoot.HasAttribute("ListUpdationDate") ?
                        common.ConvertStringToDate(xelemRoot.GetAttribute("ListUpdationDate")) : DateTime.Now;


                    // Empty IsTrashed text falls back to false before reaching Convert.ToBoolean;
                    // the same check guards ListImage and IsSmartLetExists below.
                    List.IsTrashed = common.CheckTagExists("IsTrashed", xMain) ?
                        xMain.GetFirstElementByTagName("IsTrashed").InnerText != null &&
                        xMain.GetFirstElementByTagName("IsTrashed").InnerText != string.Empty ?
                        Convert.ToBoolean(xMain.GetFirstElementByTagName("IsTrashed").InnerText) : false : false;

                    // The image is rebuilt from the text ImageToString produced; an empty or
                    // missing tag leaves ListImage null.
                    List.ListImage = common.CheckTagExists("ListImage", xMain) ?
                       xMain.GetFirstElementByTagName("ListImage").InnerText != null &&
                        xMain.GetFirstElementByTagName("ListImage").InnerText != string.Empty ?
                        CommonDataFunctions.StringToImage(xMain.GetFirstElementByTagName("ListImage").InnerText) : null : null;

                    List.IsSmartLetExists = common.CheckTagExists("IsSmartLetExists", xMain) ?
                       xMain.GetFirstElementByTagName("IsSmartLetExists").InnerText != null &&
                        xMain.GetFirstElementByTagName("IsSmartLetExists").InnerText != string.Empty ?
                        Convert.ToBoolean(xMain.GetFirstElementByTagName("IsSmartLetExists").InnerText) : false : false;

                    XmlNodeList xNodeItemList = xMain.GetFirstElementByTagName("ToDoItems").ChildNodes;
                    // ItemCount above zero caps the number of references read, and anything else
                    // means all. With five references, ItemCount 3 reads three, ItemCount 10 reads
                    // five and -1 reads five.
                    int ItemsCount = ItemCount > 0 ? ItemCount : xNodeItemList.Count;

                    if (xNodeItemList.Count < ItemsCount)
                    {
                        ItemsCount = xNodeItemList.Count;
                    }

                    for (int i = 0; i < ItemsCount; i++)
                    {
                        XmlElement xelemItem = xNodeItemList.Item(i) as XmlElement;
                        string itemId = xelemItem.GetAttribute("Id");
                        // The cap counts references, not loaded items, so a missing or unreadable
                        // item record leaves fewer items than the cap.
                        TodoItem = GetToDoItem(Convert.ToInt32(itemId));
                        if (TodoItem != null)
                        {
                            lstTodoItems.Add(TodoItem);
                        }
                    }
                    List.ItemList = lstTodoItems;
                    return List;
                }
                else
                {
                    return null;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }

            #endregion Catch
        }



        /// <summary>
        /// Same field mapping and defaults as the private overload, but it always loads ListFile
        /// from disk and ignores the static cache, so it reflects the file even when the cache
        /// holds an older document.
        /// </summary>
        public ToDoListObject GetToDoList(int ListId, int ItemCount)
        {
            try
            {
                // A missing ListFile returns null, the same result as an unknown Id.
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
                if (xdocList == null)
                {
                    return null;
                }
                XmlElement xelemRoot = xdocList.DocumentElement;

                xelemRoot = xelemRoot.SelectSingleNode
                    ("/DataRoot/List[@Id='" + ListId + "']") as XmlElement;

                if (xelemRoot != null)
                {
                    XmlElementEx xMain = new XmlElementEx(xelemRoot);
                    ToDoListObject List = new ToDoListObject();
                    ToDoItemObject TodoItem = new ToDoItemObject();
                    
                    List<ToDoItemObject> lstTodoItems = new List<ToDoItemObject>();

                    List.Id = xelemRoot.HasAttribute("Id") ?
                        Convert.ToInt32(xelemRoot.GetAttribute("Id")) : 0;
                    List.Name = "List" + List.Id;

                    List.Title = common.CheckTagExists("Title", xMain) ?
                        xMain.GetFirstElementByTagName("Title").InnerText != null ?
                        xMain.GetFirstElementByTagName("Title").InnerText : string.Empty : string.Empty;

                    List.Author = common.CheckTagExists("Author", xMain) ?
                        xMain.GetFirstElementByTagName("Author").InnerText != null ?
                        Convert.ToInt32(xMain.GetFirstElementByTagName("Author").InnerText) : CommonDataFunctions.familyID : CommonDataFunctions.familyID;

                    List.PositionX = xelemRoot.HasAttribute("X") ?
                        Convert.ToDouble(xelemRoot.GetAttribute("X"), new CultureInfo("en-US")) : 0d;

                    List.PositionY = xelemRoot.HasAttribute("Y") ?
                        Convert.ToDouble(xelemRoot.GetAttribute("Y"), new CultureInfo("en-US")) : 0d;

                    List.ScaleX = common.CheckTagExists("ScaleX", xMain) ?
                        xMain.GetFirstElementByTagName("ScaleX").InnerText != null &&
                        xMain.GetFirstElementByTagName("ScaleX").InnerText != "0.24" ?
                        Convert.ToDouble(xMain.GetFirstElementByTagName("ScaleX").InnerText,
                        new CultureInfo("en-US")) : 0.65 : 0.65;

                    List.ScaleY = common.CheckTagExists("ScaleY", xMain) ?
                        xMain.GetFirstElementByTagName("ScaleY").InnerText != null &&
                        xMain.GetFirstElementByTagName("ScaleY").InnerText != "0.24" ?
                        Convert.ToDouble(xMain.GetFirstElementByTagName("ScaleY").InnerText,
                        new CultureInfo("en-US")) : 0.65 : 0.65;

                    List.ListCreatedDate = xelemRoot.HasAttribute("ListCreationDate") ?
                        common.ConvertStringToDate(xelemRoot.GetAttribute("ListCreationDate")) : DateTime.Now;

                    List.ListUpdatedDate = xelemRoot.HasAttribute("ListUpdationDate") ?
                        common.ConvertStringToDate(xelemRoot.GetAttribute("ListUpdationDate")) : DateTime.Now;

                    List.IsTrashed = common.CheckTagExists("IsTrashed", xMain) ?
                        xMain.GetFirstElementByTagName("IsTrashed").InnerText != null &&
                        xMain.GetFirstElementByTagName("IsTrashed").InnerText != string.Empty ?
                        Convert.ToBoolean(xMain.GetFirstElementByTagName("IsTrashed").InnerText) : false : false;

                    List.ListImage = common.CheckTagExists("ListImage", xMain) ?
                       xMain.GetFirstElementByTagName("ListImage").InnerText != null &&
                        xMain.GetFirstElementByTagName("ListImage").InnerText != string.Empty ?
                        CommonDataFunctions.StringToImage(xMain.GetFirstElementByTagName("ListImage").InnerText) : null : null;

                    List.IsSmartLetExists = common.CheckTagExists("IsSmartLetExists", xMain) ?
                       xMain.GetFirstElementByTagName("IsSmartLetExists").InnerText != null &&
                        xMain.GetFirstElementByTagName("IsSmartLetExists").InnerText != string.Empty ?
                        Convert.ToBoolean(xMain.GetFirstElementByTagName("IsSmartLetExists").InnerText) : false : false;

                    XmlNodeList xNodeItemList = xMain.GetFirstElementByTagName("ToDoItems").ChildNodes;
                    // ItemCount follows the same rule as the private overload: above zero caps the
                    // references read, anything else reads all.
                    int ItemsCount = ItemCount > 0 ? ItemCount : xNodeItemList.Count;

                    if (xNodeItemList.Count < ItemsCount)
                    {
                        ItemsCount = xNodeItemList.Count;
                    }

                    for (int i = 0; i < ItemsCount; i++)
                    {
                        XmlElement xelemItem = xNodeItemList.Item(i) as XmlElement;
                        string itemId = xelemItem.GetAttribute("Id");
                        TodoItem = GetToDoItem(Convert.ToInt32(itemId));
                        if (TodoItem != null)
                        {
                            lstTodoItems.Add(TodoItem);
                        }
                    }
                    List.ItemList = lstTodoItems;
                    return List;
                }
                else
                {
                    return null;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }

            #endregion Catch
        }

        /// <summary>
        /// This function will return an integer value of the new list id
        /// </summary>
        /// <returns>Returns an integer with the value of the new list id</returns>

        public int GetNewListID()
        {
            XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.ListFile);
            int newListID = 1;

            // -1 signals that ListFile could not be loaded; callers must check for it before using
            // the value as an Id.
            if (xmlDoc == null)
            {
                return -1;
            }

            XmlElement xelemRoot = xmlDoc.DocumentElement;
            // The new Id is one more than the Id of the last List in document order. SaveList
            // appends new lists at the end, so with lists 1, 2 and 4 in that order the result is
            // 5; with none it stays 1.
            XmlNodeList xNodeList = xelemRoot.SelectNodes("/DataRoot/List");

            if (xNodeList != null && xNodeList.Count > 0)
            {
                XmlNode lastChildElement = xNodeList[xNodeList.Count - 1];
                newListID = Convert.ToInt32(lastChildElement.Attributes["Id"].Value);
                newListID = newListID + 1;
            }
            return newListID;
        }
        #endregion To Do List Methods

        #region To Do Assign To

        /// <summary>
        /// This function will save the list 'To' which the list id assigned to the Database.
        /// </summary>
        /// <param name="list">This is the instance of ToDoListObject.</param>
        /// <returns></returns>
        public bool AssignUserList(ToDoListObject list)
        {
            XmlDocument xmlDoc = null;

            try
            {
                // Assignments are kept in ListAssignedUserFile, one List element per list Id with
                // UserId children.
                xmlDoc = common.LoadXMLFile(CommonDataFunctions.ListAssignedUserFile);

                if (xmlDoc != null)
                {
                    XmlElement xelemRoot = xmlDoc.DocumentElement;
                    xelemRoot = xelemRoot.SelectSingleNode
                        ("/DataRoot/List[@Id='" + list.Id + "']") as XmlElement;

                    if (xelemRoot != null)
                    {
                        // Existing UserId children of this list are removed before the new set is
                        // written, so the stored assignment is replaced rather than merged.
                        XmlNodeList userlist = xelemRoot.SelectNodes("/DataRoot/List[@Id='" + list.Id + "']/UserId");
                        for (int i = 0; i < userlist.Count; i++)
                        {
                            xelemRoot.RemoveChild(userlist[i]);
                        }
                    }
                    else
                    {
                        // When no List element exists one is created and appended, then looked up
                        // again by Id so the loop below can add to it.
                        xelemRoot = xmlDoc.DocumentElement;
                        XmlElement xelemList = xmlDoc.CreateElement("List");
                        xelemList.SetAttribute("Id", list.Id.ToString());
                        xelemRoot.AppendChild(xelemList);

                        xelemRoot = xelemRoot.SelectSingleNode
                            ("/DataRoot/List[@Id='" + list.Id + "']") as XmlElement;
                    }

                    // One UserId element per assigned user, holding the user's Id as text, in
                    // AssignTo order.
                    for (int i = 0; i < list.AssignTo.Count; i++)
                    {
                        XmlElement xelem = xmlDoc.CreateElement("UserId");
                        xelem.InnerText = list.AssignTo[i].Id.ToString();
                        xelemRoot.AppendChild(xelem);
                    }
                    xmlDoc.Save(CommonDataFunctions.ListAssignedUserFile);
                }
                // True is returned even when the file could not be loaded; only a caught exception
                // gives false.
                return true;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }
        #endregion To Do Assign To

        #region Others Methods

        /// <summary>
        /// This function will change the trashed state of a given List
        /// </summary>
        /// <param name="List">This is an instance of ToDoListObject</param>
        /// <param name="TrashState">To be Trashed or not</param>
        public void ChangeListTrashState(ToDoListObject List, bool TrashState)
        {
            // No exception handling here: load and save failures go to the caller. A missing file
            // or unknown Id returns without change.
            XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
            if (xdocList != null)
            {
                XmlElement xelemRoot = xdocList.DocumentElement;
                xelemRoot = xelemRoot.SelectSingleNode
                    ("/DataRoot/List[@Id='" + List.Id + "']") as XmlElement;

                if (xelemRoot != null)
                {
                    XmlElementEx elem = new XmlElementEx(xelemRoot);

                    // The IsTrashed tag is written as True or False, the form GetToDoList and the
                    // XPath in GetListsCountForLastDay expect.
                    if (common.CheckTagExists("IsTrashed", elem))
                    {
                        elem.GetFirstElementByTagName
                            ("IsTrashed").
                                InnerXml = TrashState.ToString();
                    }
                    else
                    {
                        XmlNode node = xdocList.CreateElement("IsTrashed");
                        node.InnerXml = TrashState.ToString();
                        xelemRoot.AppendChild(node);
                    }

                    // The update date comes from the list object, not from the clock, so the
                    // caller must set ListUpdatedDate first for the change to sort as recent.
                    xelemRoot.SetAttribute("ListUpdationDate", common.ConvertDateToString(List.ListUpdatedDate));

                    xdocList.Save(CommonDataFunctions.ListFile);
                    // Refreshes the static cache so GetAllToDoLists sees the new trash state on
                    // its next call.
                    xmlToDoListDoument = xdocList;
                }
            }
        }

        /// <summary>
        /// This function will save the new position of the list
        /// </summary>
        /// <param name="list">The list whose position and size is to be saved</param>
        public bool SaveListLocationSize(ToDoListObject list)
        {
            XmlDocument xdocList;
            XmlElement xelemList;
            try
            {
                xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
                if (xdocList != null)
                {
                    xelemList = xdocList.DocumentElement;
                    // An Id with no List element makes the writes below fail, and the method ends
                    // in the catch with false.
                    xelemList = xelemList.SelectSingleNode("/DataRoot/List[@Id='" + list.Id + "']") as XmlElement;
                    XmlElementEx xelemListEx = new XmlElementEx(xelemList);

                    // Convert.ToString with en-US culture keeps a dot as the decimal mark,
                    // matching the parse in GetToDoList.
                    xelemList.SetAttribute("X",
                        Convert.ToString(list.PositionX, new CultureInfo("en-US")));

                    xelemList.SetAttribute("Y",
                        Convert.ToString(list.PositionY, new CultureInfo("en-US")));

                    xelemList.SetAttribute("ListUpdationDate", common.ConvertDateToString(list.ListUpdatedDate));

                    // Unlike SaveList, scales are written here without the 0.63 lower bound, so a
                    // small scale is stored as given.
                    if (common.CheckTagExists("ScaleY", xelemListEx))
                    {
                        xelemListEx.GetFirstElementByTagName
                            ("ScaleY").
                            InnerXml = list.ScaleY.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        XmlNode node = xdocList.CreateElement("ScaleY");
                        node.InnerXml = list.ScaleY.ToString(new CultureInfo("en-US"));
                        xelemList.AppendChild(node);
                    }

                    if (common.CheckTagExists("ScaleX", xelemListEx))
                    {
                        xelemListEx.GetFirstElementByTagName
                            ("ScaleX").
                            InnerXml = list.ScaleX.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        XmlNode node = xdocList.CreateElement("ScaleX");
                        node.InnerXml = list.ScaleX.ToString(new CultureInfo("en-US"));
                        xelemList.AppendChild(node);
                    }

                    xdocList.Save(CommonDataFunctions.ListFile);
                    xmlToDoListDoument = xdocList;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// This function will get a list of Email Objects for the list Id given
        /// </summary>
        /// <param name="ListId">This is the Id of the To Do List to be requested.</param>
        /// <returns>This returns a list with Email Objects.</returns>
        public List<EmailObject> GetEmailAddresses(int ListId)
        {
            try
            {
                // Null is returned for a missing file, a missing list or a list with no Email
                // elements, so callers cannot tell these cases apart from the result.
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListsEmailFile);
                if (xdocList == null)
                {
                    return null;
                }

                XmlElement xelemRoot = xdocList.DocumentElement;
                xelemRoot = xelemRoot.SelectSingleNode("/DataRoot/List[@Id='" + ListId + "']") as XmlElement;

                List<EmailObject> lstEmail = new List<EmailObject>();

                if (xelemRoot != null)
                {
                    XmlNodeList NodeList = xelemRoot.GetElementsByTagName("Email");
                    if (NodeList.Count > 0)
                    {
                        for (int i = 0; i < NodeList.Count; i++)
                        {
                            EmailObject Email = new EmailObject();
                            Email.Content = NodeList.Item(i).InnerText;
                            // IsSelected is set from the first attribute of the Email element,
                            // whatever its name. It is true unless that value is false in any
                            // casing, and left as constructed when the element has no attributes.
                            // SaveEmailaddress writes IsChecked as the only attribute.
                            if (NodeList.Item(i).Attributes.Count > 0 && NodeList.Item(i).Attributes[0].Value.ToLower() != "false")
                            {
                                Email.IsSelected = true;
                            }
                            lstEmail.Add(Email);
                        }
                        return lstEmail;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }

            #endregion Catch
        }

        /// <summary>
        /// This function will remove an email address of the given List Id from the email file.
        /// </summary>
        /// <param name="strEmailAddress">This is the EmailAddress to be deleted.</param>
        /// <param name="ListId">This is the Id of the To Do List.</param>
        /// <returns>True if the item is deleted in the file.</returns>
        public bool DeleteEmailAddress(string strEmailAddress, int ListId)
        {
            try
            {
                // The e-mail file is loaded without a null check; a missing file fails on the next
                // line and the catch returns false.
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListsEmailFile);
                XmlElement xelemRoot = xdocList.DocumentElement;
                bool Result = false;
                
                XmlElement xelem = xelemRoot.SelectSingleNode
                    ("/DataRoot/List[@Id='" + ListId + "']") as XmlElement;

                if (xelem != null)
                {
                    string strComp;
                    XmlNodeList list = xelem.GetElementsByTagName("Email");
                    if (list.Count > 0)
                    {
                        // When the list's only Email matches, the whole List element is removed
                        // instead of leaving an empty one; otherwise the first matching Email is
                        // removed. CompareTo must return 0, so the address must equal the stored
                        // text.
                        if (list.Count == 1 && strEmailAddress.CompareTo(list.Item(0).InnerText) == 0)
                        {
                            xelemRoot.RemoveChild(xelem);
                            Result = true;
                        }
                        else
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                XmlElement xelemEmail = list.Item(i) as XmlElement;
                                strComp = xelemEmail.InnerText;
                                if (strEmailAddress.CompareTo(strComp) == 0)
                                {
                                    xelem.RemoveChild(xelemEmail);
                                    Result = true;
                                    break;
                                }
                            }
                        }
                        // The file is saved whenever the list had e-mails, even when nothing
                        // matched; the return value tells whether anything was removed.
                        xdocList.Save(CommonDataFunctions.ListsEmailFile);
                        return Result;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            #region Catch

            catch (System.Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }

            #endregion Catch
        }

        /// <summary>
        /// Replaces a list's whole e-mail set: the existing List element for this Id is removed,
        /// then rebuilt from LstEmail.
        /// </summary>
        public bool SaveEmailaddress(List<EmailObject> LstEmail,int ListId)
        {
            try
            {
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListsEmailFile);
                bool result=true;
                if (xdocList != null)
                {
                    XmlElement xelemRoot = xdocList.DocumentElement;
                    XmlElement xelem = xelemRoot.SelectSingleNode("/DataRoot/List[@Id='" + ListId + "']") as XmlElement;
                    if (xelem != null)
                    {
                        // The old Email children are removed first, then the List element itself,
                        // so nothing of the previous set remains.
                        XmlNodeList xelemEmailList = xelem.GetElementsByTagName("Email");
                        for (int i = 0; i < xelemEmailList.Count; i++)
                        {
                            xelem.RemoveChild(xelemEmailList[i]);
                        }
                        xelemRoot.RemoveChild(xelem);
                    }

                    // A null or empty LstEmail leaves no List element for this Id, which
                    // GetEmailAddresses then reports as null.
                    if (LstEmail != null && LstEmail.Count > 0)
                    {
                        xelem = xdocList.DocumentElement;
                        XmlElement xelemList = xdocList.CreateElement("List");
                        xelemList.SetAttribute("Id", ListId.ToString());
                        xdocList.DocumentElement.AppendChild(xelemList);

                        // The List just appended is looked up again by Id so the Email elements go
                        // under it.
                        xelem = xelem.SelectSingleNode("/DataRoot/List[@Id='" + ListId + "']") as XmlElement;

                        for (int i = 0; i < LstEmail.Count; i++)
                        {
                            XmlElement xelemEmail = xdocList.CreateElement("Email");
                            xelemEmail.InnerText = LstEmail[i].Content.ToString();
                            // IsChecked is written as True or False and read back as the first
                            // attribute by GetEmailAddresses.
                            xelemEmail.SetAttribute("IsChecked", LstEmail[i].IsSelected.ToString());
                            xelem.AppendChild(xelemEmail);
                        }
                    }
                    xdocList.Save(CommonDataFunctions.ListsEmailFile);
                }
                else
                {
                    result = false;
                }
                // False only when the file could not be loaded; exceptions also give false through
                // the catch.
                return result;
            }
            #region Catch
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
            #endregion Catch
        }


        /// <summary>
        /// This function gets total number of lists created in last 24 hours.
        /// </summary>
        /// <returns></returns>
        public int GetListsCountForLastDay()
        {
            XmlDocument xdoc;
            int iTotalCount = 0;
            try
            {
                xdoc = common.LoadXMLFile(CommonDataFunctions.ListFile);
                int icount = 0;
                if (xdoc != null)
                {
                    XmlElement xelm = xdoc.DocumentElement;
                    // Only lists whose IsTrashed child text is exactly False are selected; lists
                    // without that tag are excluded by the XPath.
                    XmlNodeList xLists = xelm.SelectNodes("/DataRoot/List[IsTrashed=\"False\"]");

                    if (xLists != null && xLists.Count > 0)
                    {
                        int icntNode = xLists.Count;
                        for (icount = 0; icount < icntNode; icount++)
                        {
                            XmlElement tempNode = xLists.Item(icount) as XmlElement;

                            DateTime objCreationDate = common.ConvertStringToDate(tempNode.GetAttribute("ListCreationDate"));

                            // A list counts when at most 24 hours have passed since its creation:
                            // created 23.5 hours ago it counts, 25 hours ago it does not. A
                            // creation date in the future gives a negative span and also counts.
                            TimeSpan objTimespan = System.DateTime.Now.Subtract(objCreationDate);
                            if (objTimespan.TotalHours <= 24)
                            {
                                iTotalCount = iTotalCount + 1;
                            }
                        }
                    }
                }

                return iTotalCount;
            }
            #region Catch
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                // Any exception, including a creation date that fails to convert, is logged and
                // reported as 0, discarding lists counted so far.
                return 0;
            }
            #endregion Catch
        }

        #endregion Others Methods

        #region SmartLet Operations
        /// <summary>
        /// Writes or refreshes one list record inside a SmartLet document, where List elements sit
        /// under Collection elements, and saves that document to strXmlPath. Used for both the
        /// per-list file and the shared ListSmartLetFile; null arguments make it do nothing.
        /// </summary>
        private void SaveListXMLForSmartlet(  XmlDocument xdocList, ToDoListObject ToDoList
            , string strXmlPath, string strListImageFromStroke)
        {
            if (xdocList != null && ToDoList != null)
            {
                XmlElement xelemRoot = xdocList.DocumentElement;
                // The list is looked up under any Collection element of the root by its Id.
                xelemRoot = xelemRoot.SelectSingleNode
                    ("/DataRoot/Collection/List[@Id='" + ToDoList.Id + "']") as XmlElement;
                // The update path mirrors SaveList: position and update date attributes, then each
                // tag updated in place or appended, with scales raised to at least 0.63 on the
                // passed object.
                if (xelemRoot != null)
                {
                    XmlElementEx xMain = new XmlElementEx(xelemRoot);
                    xelemRoot.SetAttribute("X", 
                        common.ConvertPositionToString(ToDoList.PositionX));
                    xelemRoot.SetAttribute("Y",
                        common.ConvertPositionToString(ToDoList.PositionY));
                    xelemRoot.SetAttribute("ListUpdationDate", 
                        common.ConvertDateToString(ToDoList.ListUpdatedDate));

                    XmlNode node = null;
                    if (common.CheckTagExists("Title", xMain))
                    {
                        xMain.GetFirstElementByTagName("Title").InnerXml = ToDoList.Title == null ? 
                            string.Empty : CommonDataFunctions.ModifyString(ToDoList.Title);
                    }
                    else
                    {
                        node = xdocList.CreateElement("Title");
                        node.InnerXml  =CommonDataFunctions.ModifyString(ToDoList.Title) ;
                        xelemRoot.AppendChild(node);
                    }
                    if (common.CheckTagExists("LastUpdatedBy", xMain))
                    {
                        xMain.GetFirstElementByTagName("LastUpdatedBy").
                            InnerXml = ToDoList.ListLastEditedByUser.ToString();
                    }
                    else
                    {
                        node = xdocList.CreateElement("LastUpdatedBy");
                        node.InnerXml = ToDoList.ListLastEditedByUser.ToString();
                        xelemRoot.AppendChild(node);
                    }
                    
                    if (ToDoList.ScaleX < 0.63)
                    {
                        ToDoList.ScaleX = 0.63;
                    }
                    if (common.CheckTagExists("ScaleX", xMain))
                    {
                        xMain.GetFirstElementByTagName("ScaleX").InnerXml = 
                            ToDoList.ScaleX.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        node = xdocList.CreateElement("ScaleX");
                        node.InnerXml = ToDoList.ScaleX.ToString(new CultureInfo("en-US"));
                        xelemRoot.AppendChild(node);
                    }

                    if (ToDoList.ScaleY < 0.63)
                    {
                        ToDoList.ScaleY = 0.63;
                    }
                    if (common.CheckTagExists("ScaleY", xMain))
                    {
                        xMain.GetFirstElementByTagName("ScaleY").InnerXml = 
                            ToDoList.ScaleY.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        node = xdocList.CreateElement("ScaleY");
                        node.InnerXml = ToDoList.ScaleY.ToString(new CultureInfo("en-US"));
                        xelemRoot.AppendChild(node);
                    }

                    if (common.CheckTagExists("ListImage", xMain))
                    {
                        xMain.GetFirstElementByTagName("ListImage").InnerXml = 
                           CommonDataFunctions.ImageToString(ToDoList.ListImage);
                    }
                    else
                    {
                        node = xdocList.CreateElement("ListImage");
                        node.InnerXml = CommonDataFunctions.ImageToString(ToDoList.ListImage);
                        xelemRoot.AppendChild(node);
                    }
                    // Here the flag comes straight from the object, without the
                    // IsRemovedFromSmartCenter rule SaveList applies to ListFile.
                    if (common.CheckTagExists("IsSmartLetExists", xMain))
                    {
                        xMain.GetFirstElementByTagName("IsSmartLetExists").
                            InnerXml = ToDoList.IsSmartLetExists.ToString();
                    }
                    else
                    {
                        node = xdocList.CreateElement("IsSmartLetExists");
                        node.InnerXml = ToDoList.IsSmartLetExists.ToString();
                        xelemRoot.AppendChild(node);
                    }
                    xdocList.Save(strXmlPath);
                }
                else
                {
                    // A new list gets its own new Collection element holding one List, rather than
                    // joining an existing Collection.
                    XmlNode xCollection = xdocList.CreateElement("Collection");
                
                    XmlElement xlist = xdocList.CreateElement("List");
                    XmlAttribute attrId = xdocList.CreateAttribute("Id");
                    attrId.Value = ToDoList.Id.ToString();
                    xlist.SetAttributeNode(attrId);

                    xlist.SetAttribute("X", ToDoList.PositionX.ToString(new CultureInfo("en-US")));
                    xlist.SetAttribute("Y", ToDoList.PositionY.ToString(new CultureInfo("en-US")));
                    xlist.SetAttribute("ListCreationDate", common.ConvertDateToString(ToDoList.ListCreatedDate));
                    xlist.SetAttribute("ListUpdationDate", common.ConvertDateToString(ToDoList.ListUpdatedDate));
                    
                    // always display is set to true
                    ToDoList.IsSmartLetExists = true;
                    // A height of 670 or less makes both scroll flags false; anything above makes
                    // both true. Height and width come from static values in Common that must be
                    // set before this call.
                    bool isListScrollable;
                    if (BelreRio.CommonControls.Common.HeightofListItemForSmartlet <= 670)
                    {
                        isListScrollable = false;
                    }
                    else
                    {
                        isListScrollable = true;
                    }

                    // Unlike ListFile, ListImage here holds the string passed in by the caller
                    // instead of ImageToString of the list image, and Top is written as 0.
                    StringBuilder xmlInnerXml = new StringBuilder();

                    xmlInnerXml.Append("<Title>" +
                        CommonDataFunctions.ModifyString(ToDoList.Title) + "</Title>");
                    xmlInnerXml.Append("<Author>" +
                        ToDoList.Author + "</Author>");
                    xmlInnerXml.Append("<LastUpdatedBy>" +
                        ToDoList.ListLastEditedByUser + "</LastUpdatedBy>");
                    xmlInnerXml.Append("<IsTrashed>" +
                        ToDoList.IsTrashed + "</IsTrashed>");
                    xmlInnerXml.Append("<ScaleX>" +
                        ToDoList.ScaleX.ToString(new CultureInfo("en-US")) + "</ScaleX>");
                    xmlInnerXml.Append("<ScaleY>" +
                        ToDoList.ScaleY.ToString(new CultureInfo("en-US")) + "</ScaleY>");
                    xmlInnerXml.Append("<ListImage>" +
                        strListImageFromStroke + "</ListImage>");
                    xmlInnerXml.Append("<IsSmartLetExists>" +
                        ToDoList.IsSmartLetExists.ToString() + "</IsSmartLetExists>");
                    xmlInnerXml.Append("<Top>" +
                        "0" + "</Top>");
                    xmlInnerXml.Append("<Height>" +
                        BelreRio.CommonControls.Common.HeightofListItemForSmartlet + "</Height>");
                    xmlInnerXml.Append("<Width>" +
                        BelreRio.CommonControls.Common.WidthofListItemForSmartlet + "</Width>");
                    xmlInnerXml.Append("<ListDownwardScrollable>" +
                        isListScrollable + "</ListDownwardScrollable>");
                    xmlInnerXml.Append("<ListUpwardScrollable>" +
                        isListScrollable + "</ListUpwardScrollable>");

                    xlist.InnerXml = xmlInnerXml.ToString();

                    XmlNode node = xdocList.CreateElement("ToDoItems");
                    int i = ToDoList.ItemList.Count;

                    xlist.AppendChild(node);
                    xCollection.AppendChild(xlist);
                    try
                    {
                        // The Collection goes under the document's second child node, which for a
                        // file that opens with an XML declaration is the root element. Any failure
                        // here is swallowed and the document is still saved.
                        xdocList.ChildNodes.Item(1).AppendChild(xCollection);
                    }
                    catch{
                        
                    }
                    xdocList.Save(strXmlPath);
                }
            }
        }

        /// <summary>
        /// Brings three stores in line for a SmartLet list, in order: the per-list file at
        /// strXmlPath, the shared ListSmartLetFile, then the IsSmartLetExists tag in ListFile.
        /// </summary>
        internal  void CreateSampleDataFile( string strXmlPath,ToDoListObject ToDoList,string strListImageFromStroke)
        {
            XmlDocument xdocSmartLetList = new XmlDocument();
            // The per-list path must already hold a loadable document; SaveList seeds it with
            // CreateSampleDataRoot before calling.
            xdocSmartLetList = common.LoadXMLFile(strXmlPath);
            SaveListXMLForSmartlet(xdocSmartLetList, ToDoList, strXmlPath, strListImageFromStroke);

            // When the first call created the record it set IsSmartLetExists to true on the
            // object, so the shared file and ListFile below receive True.
            strXmlPath = CommonDataFunctions.ListSmartLetFile;
            XmlDocument xdocListSmartLet = common.LoadXMLFile(strXmlPath);
            SaveListXMLForSmartlet(xdocListSmartLet, ToDoList, strXmlPath, strListImageFromStroke);

            // ListFile is reloaded from disk, so this must run after the caller has saved its own
            // copy of ListFile.
            XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
            if (xdocList != null && ToDoList != null)
            {
                XmlElement xelemRoot = xdocList.DocumentElement;
                xelemRoot = xelemRoot.SelectSingleNode
                    ("/DataRoot/List[@Id='" + ToDoList.Id + "']") as XmlElement;

                if (xelemRoot != null)
                {
                    XmlNode node = null;

                    XmlElementEx xelemList = new XmlElementEx(xelemRoot);

                    if (common.CheckTagExists("IsSmartLetExists", xelemList))
                    {
                        xelemList.GetFirstElementByTagName("IsSmartLetExists").
                            InnerXml = ToDoList.IsSmartLetExists.ToString();
                    }
                    else
                    {
                        node = xdocList.CreateElement("IsSmartLetExists");
                        node.InnerXml = ToDoList.IsSmartLetExists.ToString();
                        xelemRoot.AppendChild(node);
                    }
                    
                }
                // ListFile is saved and the static cache refreshed even when no List element
                // matched the Id.
                xdocList.Save(CommonDataFunctions.ListFile);
                xmlToDoListDoument = xdocList;
            }
        }


        /// <summary>
        /// Clears the SmartLet flag of the list with this Id in ListFile, writing lowercase false,
        /// which Convert.ToBoolean in GetToDoList reads as false.
        /// </summary>
        public bool ChangeToDoListByID(int Id)
        {
            try
            {
                XmlDocument xdocList = common.LoadXMLFile(CommonDataFunctions.ListFile);
                if (xdocList == null)
                {
                    return false;
                }

                if (xdocList != null)
                {
                    XmlElement xelemRoot = xdocList.DocumentElement;
                    xelemRoot = xelemRoot.SelectSingleNode
                        ("/DataRoot/List[@Id='" + Id + "']") as XmlElement;

                    if (xelemRoot != null)
                    {
                        XmlElementEx xelemList = new XmlElementEx(xelemRoot);

                        XmlNode node = null;

                        if (common.CheckTagExists("IsSmartLetExists", xelemList))
                        {

                            xelemList.GetFirstElementByTagName("IsSmartLetExists").InnerXml = "false";
                        }
                        else
                        {
                            node = xdocList.CreateElement("IsSmartLetExists");
                            node.InnerXml = "false";
                            xelemRoot.AppendChild(node);
                        }
                        // The static cache is refreshed so GetAllToDoLists shows the cleared flag.
                        xdocList.Save(CommonDataFunctions.ListFile);
                        xmlToDoListDoument = xdocList;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }
        #endregion
    }
}
