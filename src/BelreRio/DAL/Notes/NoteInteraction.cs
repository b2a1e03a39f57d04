/*
 * Reads and writes note records kept as Note elements in an XML notes file, along with side files
 * for the recent cache, assigned users, email addresses, smartlet copies and stationery images.
 * Most methods load their file through the shared CommonDataFunctions instance, find a Note by its
 * Id attribute with an XPath query, edit the DOM and save the whole file back. The readers turn
 * one Note element into a NoteObject and give each absent child a default. Most writes to the
 * notes file also store the saved document in the static xmlNotesDocument, which GetAllNotes reads
 * instead of reloading. Saving a note whose smartlet flag ends up True continues into
 * CreateSampleDataFile and the SaveXMLForSmartlet writers, which mirror the note into per-note and
 * shared smartlet files.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using BelreRio.Objects;
using System.Windows.Ink;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using BelreRio.DAL.Common;
using LorvoVan.Common;
using BelreRio.Classes;
#endregion

namespace BelreRio.DAL.Notes
{
    /// <summary>
    /// Only one instance exists, reached through Instance; the private constructor stops other code
    /// from creating more. Every method works on files loaded at call time, plus the static
    /// document cache and the instance fields below, so callers share all of that state.
    /// </summary>
    class NoteInteraction
    {
        #region Member Variables
        /// <summary>
        /// Shared copy of the notes document. Most saves to the notes file replace it, and
        /// GetAllNotes reads it. Because it is static, every caller sees the last document stored.
        /// It stays null until GetAllNotes seeds it or a save assigns it.
        /// </summary>
        public static XmlDocument xmlNotesDocument;
        /// <summary>
        /// Helper for loading files, sorted iteration, tag checks and value conversions. It is
        /// fetched once, when this singleton is constructed.
        /// </summary>
        CommonDataFunctions common = CommonDataFunctions.Instance;
        /// <summary>
        /// Set once when the singleton is created, so it holds the time the instance started and
        /// never advances afterwards.
        /// </summary>
        public DateTime currentdate = DateTime.Now;
        /// <summary>
        /// Created by the static initializer before Instance is first read, so Instance never
        /// returns null.
        /// </summary>
        private static NoteInteraction noteInteraction = new NoteInteraction();

        #endregion

        #region Constructor
        private NoteInteraction()
        {
        }
        #endregion

        #region Public Properties

        public static NoteInteraction Instance
        {
            get { return noteInteraction; }
        }
        #endregion

        #region MyRegion

        /// <summary>
        /// Returns the notes that match the trash state, type and author, in ascending order of the
        /// chosen date attribute. It stops at Count matches unless Count is -1. Each Id yielded by
        /// the sorted iterator is looked up again with GetNoteById, which reloads the notes file
        /// from disk for every note. intNotesNotFound stays 0 on success. When an exception is
        /// logged it becomes 1 and the method returns null instead of a list.
        /// </summary>
        public List<NoteObject> GetNotes(bool TrashStatus, int Author, NoteClass.NoteType NoteType, NoteClass.OrderBy OrderBy, int Count, out int intNotesNotFound)
        {
            intNotesNotFound = 0;
            try
            {
                List<NoteObject> lstNotes = new List<NoteObject>();
                // Stays empty when OrderBy is neither UpdateDate nor CreateDate, and that empty
                // key is passed to GetSortedList as it is.
                string strOrder = "";


                int intCount = 0;
                if (OrderBy == NoteClass.OrderBy.UpdateDate)
                {
                    strOrder = "@NoteUpdationDate";

                }
                else if (OrderBy == NoteClass.OrderBy.CreateDate)
                {
                    strOrder = "@NoteCreationDate";
                }
                
                // Sorts the Note elements of the notes file as numbers, smallest value of the
                // chosen attribute first; GetAllNotes asks for the reverse order.
                XPathNodeIterator nodeIter = common.GetSortedList(CommonDataFunctions.NotesFile, strOrder, XmlSortOrder.Ascending, XmlDataType.Number);
                while (nodeIter.MoveNext())
                {
                    // Convert.ToInt32 throws on an absent or non-numeric Id. That lands in the
                    // catch below, which drops every note gathered so far and returns null.
                    NoteObject objNoteObject = GetNoteById(Convert.ToInt32(nodeIter.Current.GetAttribute("Id", "")));
                    bool boolstatus = false;
                    if (objNoteObject != null)
                    {
                        // Compares the two bools through their lower-cased text, so true matches
                        // true and false matches false. A note on the other side of the trash flag
                        // leaves boolstatus false and is skipped before the type switch runs.
                        if (TrashStatus.ToString().ToLower() == objNoteObject.IsTrashed.ToString().ToLower())
                        {
                            // Maps the requested type to a test on the three file-name fields,
                            // which GetNoteById always fills with a path or an empty string. Audio
                            // needs a voice file, Video a video file, AudioVideo both of them,
                            // Photo an image without a video, and Stationery none of the three.
                            // All passes every note and Others passes none.
                            switch (NoteType)
                            {
                                case NoteClass.NoteType.Audio:
                                    if (objNoteObject.VoiceFileName.Trim() != string.Empty)
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.Video:
                                    if (objNoteObject.VideoFileName.Trim() != string.Empty)
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.AudioVideo:
                                    if (objNoteObject.VoiceFileName.Trim() != string.Empty && objNoteObject.VideoFileName.Trim() != string.Empty)
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.All:
                                    boolstatus = true;
                                    break;
                                case NoteClass.NoteType.Photo:
                                    if (objNoteObject.ImageFileName.Trim() != string.Empty && objNoteObject.VideoFileName.Trim() == string.Empty)
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.Stationery:
                                    if ((objNoteObject.ImageFileName.Trim() == string.Empty) && (objNoteObject.VoiceFileName.Trim() == string.Empty) && (objNoteObject.VideoFileName.Trim() == string.Empty))
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.Others:
                                    boolstatus = false;
                                    break;
                            }
                        }
                        if (boolstatus)
                        {
                            // Author 0 accepts notes from any creator. Any other value keeps only
                            // the notes whose NoteCreatedByUser equals Author exactly.
                            if (Convert.ToString(Author) == string.Empty || Author == 0 || (Convert.ToString(Author) != string.Empty) && Author != 0 && Author == objNoteObject.NoteCreatedByUser)
                            {
                                // Count -1 means no limit. Otherwise the check runs before each
                                // add. With Count 2 and five matching notes, the third match finds
                                // intCount equal to 2 and breaks, so two notes are returned. Count
                                // 0 returns an empty list.
                                if (Count != -1)
                                {
                                    if (intCount == Count)
                                    {
                                        break;
                                    }
                                }

                                lstNotes.Add(objNoteObject);
                                intCount++;
                            }
                        }
                    }
                }
                return lstNotes;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                intNotesNotFound = intNotesNotFound + 1;
                return null;
            }

        }

        /// <summary>
        /// Uses the same trash, type, author and Count rules as GetNotes, but orders descending and
        /// parses notes from the static xmlNotesDocument instead of reloading the file once per
        /// note. intNotesNotFound and the null result on exceptions behave as in GetNotes.
        /// </summary>
        public List<NoteObject> GetAllNotes(bool TrashStatus, int Author, NoteClass.NoteType NoteType, NoteClass.OrderBy OrderBy, int Count, out int intNotesNotFound)
        {
            intNotesNotFound = 0;
            try
            {
                List<NoteObject> lstNotes = new List<NoteObject>();
                string strOrder = "";
                int intCount = 0;
                if (OrderBy == NoteClass.OrderBy.UpdateDate)
                {
                    strOrder = "@NoteUpdationDate";
                }
                else if (OrderBy == NoteClass.OrderBy.CreateDate)
                {
                    strOrder = "@NoteCreationDate";
                }
                // Descending numeric order puts the largest value of the chosen attribute first.
                // When strOrder is empty, that empty key is passed on unchanged.
                XPathNodeIterator nodeIter = common.GetSortedList(CommonDataFunctions.NotesFile, strOrder, XmlSortOrder.Descending, XmlDataType.Number);
                // On first use the cache is seeded from the inner XML of the iterator's current
                // node, read before the first MoveNext. Later calls reuse whatever document a save
                // has stored.
                if (xmlNotesDocument == null)
                {

                    xmlNotesDocument = new XmlDocument();
                    xmlNotesDocument.InnerXml = nodeIter.Current.InnerXml;
                }

                while (nodeIter.MoveNext())
                {
                    // GetAllNotesById looks the Id up in the cached document. An Id that document
                    // lacks yields null and the note is skipped, so the result follows the cache
                    // rather than the file on disk.
                    NoteObject objNoteObject = GetAllNotesById(Convert.ToInt32(nodeIter.Current.GetAttribute("Id", "")), xmlNotesDocument);
                    bool boolstatus = false;
                    if (objNoteObject != null)
                    {
                        if (TrashStatus.ToString().ToLower() == objNoteObject.IsTrashed.ToString().ToLower())
                        {
                            switch (NoteType)
                            {
                                case NoteClass.NoteType.Audio:
                                    if (objNoteObject.VoiceFileName.Trim() != string.Empty)
                                    {
                                        boolstatus = true;

                                    }
                                    break;
                                case NoteClass.NoteType.Video:
                                    if (objNoteObject.VideoFileName.Trim() != string.Empty)
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.AudioVideo:
                                    if (objNoteObject.VoiceFileName.Trim() != string.Empty && objNoteObject.VideoFileName.Trim() != string.Empty)
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.All:
                                    boolstatus = true;
                                    break;
                                case NoteClass.NoteType.Photo:
                                    if (objNoteObject.ImageFileName.Trim() != string.Empty && objNoteObject.VideoFileName.Trim() == string.Empty)
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.Stationery:
                                    if ((objNoteObject.ImageFileName.Trim() == string.Empty) && (objNoteObject.VoiceFileName.Trim() == string.Empty) && (objNoteObject.VideoFileName.Trim() == string.Empty))
                                    {
                                        boolstatus = true;
                                    }
                                    break;
                                case NoteClass.NoteType.Others:
                                    boolstatus = false;
                                    break;
                            }
                        }
                        if (boolstatus)
                        {
                            if (Convert.ToString(Author) == string.Empty || Author == 0 || (Convert.ToString(Author) != string.Empty) && Author != 0 && Author == objNoteObject.NoteCreatedByUser)
                            {
                                if (Count != -1)
                                {
                                    if (intCount == Count)
                                    {
                                        break;
                                    }
                                }

                                lstNotes.Add(objNoteObject);
                                intCount++;
                            }
                        }
                    }
                }
                return lstNotes;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                intNotesNotFound = intNotesNotFound + 1;
                return null;
            }

        }

       /// <summary>
       /// Builds a NoteObject from the Note element with the given Id in xdocNote. It loads the
       /// notes file only when xdocNote is null or has no root; the loaded copy lives in the
       /// parameter and is not written back to xmlNotesDocument. The parsing rules match
       /// GetNoteById field for field. It returns null when no element has the Id, and also returns
       /// null after logging any exception.
       /// </summary>
       private NoteObject GetAllNotesById(int NoteId, XmlDocument xdocNote)        
        {            
           try            
           {                
               if (xdocNote == null || xdocNote.DocumentElement == null)
               { 
                   xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);            
           } 
               
               if (xdocNote != null)
               {                
                   NoteObject ObjNote = new NoteObject();
                   XmlElement element = xdocNote.DocumentElement;                
                   // The absolute path needs a DataRoot root element. The Id is compared as text,
                   // so NoteId 7 matches Id='7' but not Id='07'.
                   element = (XmlElement)element.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");                
                   if (element != null)
                   {                    
                       // NoteName is always "Note" followed by the Id, so Id 12 gives Note12.
                       XmlElementEx elem = new XmlElementEx(element);                    ObjNote.NoteID = Convert.ToInt32(element.GetAttribute("Id"));                    ObjNote.NoteName = "Note" + ObjNote.NoteID.ToString();                    
                       if (element.GetAttribute("X") != string.Empty)                        
                           ObjNote.PositionX = common.ConvertStringToPosition(element.GetAttribute("X").ToString());                    
                       else                    
                       {                        
                           // A note without an X attribute gets a new horizontal position from 150
                           // to 799, because Random.Next excludes its upper bound. The value is
                           // not saved here, so each load of such a note can place it differently
                           // until a save stores it.
                           Random random = new Random();                        
                           double randomPosX = random.Next(150, 800);                        
                           ObjNote.PositionX = randomPosX;                    
                       }                   
                          if (element.GetAttribute("Y") != string.Empty)                        
                               ObjNote.PositionY = common.ConvertStringToPosition(element.GetAttribute("Y").ToString());
  
                           else                    
                           {                        
                               // The vertical fallback follows the same rule and ranges from 150
                               // to 599.
                               Random random = new Random();                        
                               double randomPosY = random.Next(150, 600);                        
                               ObjNote.PositionY = randomPosY;                    
                           }                    
                               // AuthorName is set only when the tag exists. An empty tag falls
                               // back to Environment.UserName passed through ModifyString, and an
                               // absent tag leaves whatever default NoteObject has.
                               if (common.CheckTagExists("AuthorName", elem))                    
                               {                        
                                   if (elem.GetFirstElementByTagName("AuthorName").InnerText != null && elem.GetFirstElementByTagName("AuthorName").InnerText != string.Empty)                            
                                       ObjNote.AuthorName = elem.GetFirstElementByTagName("AuthorName").InnerText;                        
                                   else                            
                                       ObjNote.AuthorName = CommonDataFunctions.ModifyString(Environment.UserName);                    
                               }                    
                                   // Scale text is parsed with en-US rules, matching how SaveNote
                                   // writes it, so a stored 1.5 reads back as 1.5 whatever the
                                   // machine culture. A stored 0 or 0.28 is replaced by 0.63. An
                                   // empty tag gives 100, and an absent tag leaves the NoteObject
                                   // default.
                                   if (common.CheckTagExists("NoteScaleY", elem))                    
                                   {                        
                                       if (elem.GetFirstElementByTagName("NoteScaleY").InnerText != null && elem.GetFirstElementByTagName("NoteScaleY").InnerText != string.Empty)
                                       {
                                           ObjNote.ScaleY = Convert.ToDouble(elem.GetFirstElementByTagName("NoteScaleY").InnerText, new CultureInfo("en-US"));                            
                                           if (ObjNote.ScaleY == 0 || ObjNote.ScaleY == 0.28)
                                               ObjNote.ScaleY = 0.63;                        
                                       }                        
                                       else                            
                                           ObjNote.ScaleY = 100;                    
                                   }                    
                                       if (common.CheckTagExists("NoteScaleX", elem))                    
                                       {                        
                                           if (elem.GetFirstElementByTagName("NoteScaleX").InnerText != null && elem.GetFirstElementByTagName("NoteScaleX").InnerText != string.Empty)
                                           {
                                               ObjNote.ScaleX = Convert.ToDouble(elem.GetFirstElementByTagName("NoteScaleX").InnerText, new CultureInfo("en-US"));                            
                                               if (ObjNote.ScaleX == 0 || ObjNote.ScaleX == 0.28)
                                                   ObjNote.ScaleX = 0.63;                        
                                           }                        
                                           else                            
                                               ObjNote.ScaleX = 100;

                                       }                    
                                           // An empty or absent creator falls back to
                                           // common.GetFamilyID(). A non-numeric value throws, and
                                           // the catch then makes the whole note come back as
                                           // null.
                                           if (common.CheckTagExists("NoteCreatedByUser", elem))                    
                                           {                        
                                               if (elem.GetFirstElementByTagName("NoteCreatedByUser").InnerText != null && elem.GetFirstElementByTagName("NoteCreatedByUser").InnerText != string.Empty)                            
                                                   ObjNote.NoteCreatedByUser = Convert.ToInt32(elem.GetFirstElementByTagName("NoteCreatedByUser").InnerText);                        
                                               else                            
                                                   ObjNote.NoteCreatedByUser = common.GetFamilyID();                    
                                           }                    
                                           else                
                                               ObjNote.NoteCreatedByUser = common.GetFamilyID();                                          
                                   // The last editor uses the same fallback rule: empty or absent
                                   // gives GetFamilyID().
                                   if (common.CheckTagExists("NoteLastEditedBy", elem))                    
                                   {                        
                                       if (elem.GetFirstElementByTagName("NoteLastEditedBy").InnerText != null && elem.GetFirstElementByTagName("NoteLastEditedBy").InnerText != string.Empty)                            
                                           ObjNote.NoteLastEditedByUser = Convert.ToInt32(elem.GetFirstElementByTagName("NoteLastEditedBy").InnerText);                        
                                       else                            
                                           ObjNote.NoteLastEditedByUser = common.GetFamilyID();                    
                                   }                    
                                   else                     
                                       ObjNote.NoteLastEditedByUser = common.GetFamilyID();                   
                                   // Only the exact, case-sensitive texts Ink, Audio, Video and
                                   // Snap select a state. Any other text and an absent tag give
                                   // Ink. These are the enum names that SaveNote writes with
                                   // ToString, so saved notes round-trip.
                                   if (common.CheckTagExists("NoteState", elem))                    
                                   {                        
                                       if (elem.GetFirstElementByTagName("NoteState").InnerText != null)                        
                                       {                            
                                           string strNoteType = elem.GetFirstElementByTagName("NoteState").InnerText;                            
                                           switch (strNoteType)                            
                                           {                                
                                               case "Ink":                                    
                                                   ObjNote.NoteState = NoteObject.NoteType.Ink;                                    
                                                   break;                                
                                               case "Audio":                                      
                                                   ObjNote.NoteState = NoteObject.NoteType.Audio;                                      
                                                   break;                                
                                               case "Video":                                      
                                                   ObjNote.NoteState = NoteObject.NoteType.Video;                                    
                                                   break;                                
                                               case "Snap":                                       
                                                   ObjNote.NoteState = NoteObject.NoteType.Snap;                                   
                                                   break;                                
                                               default:                                    
                                                   ObjNote.NoteState = NoteObject.NoteType.Ink;                                   
                                                   break;                            
                                           }                        
                                       }                        
                                       else                        
                                           ObjNote.NoteState = NoteObject.NoteType.Ink;                    
                                   }                    
                                   else                        
                                       ObjNote.NoteState = NoteObject.NoteType.Ink;                    
                                   // Strokes are stored in the text form of
                                   // StrokeCollectionConverter, the same converter SaveNote uses
                                   // with ConvertToString. When the tag is absent,
                                   // StrokeCollections is set to null rather than to an empty
                                   // collection.
                                   StrokeCollectionConverter StrokeConvert = new StrokeCollectionConverter();                    
                                   StrokeCollection strokeCollections = new StrokeCollection();                    
                                   if (common.CheckTagExists("StrokeCollection", elem) && (elem.GetFirstElementByTagName("StrokeCollection").InnerText != null))                    
                                   {                        
                                       strokeCollections = (StrokeCollection)StrokeConvert.ConvertFrom(elem.GetFirstElementByTagName("StrokeCollection").InnerText);                        
                                       ObjNote.StrokeCollections = strokeCollections;                    
                                   }                    
                                   else                        
                                       ObjNote.StrokeCollections = null;                    
                                   // ImageStrokes follows the same rule as StrokeCollection: it is
                                   // converted from the tag's text when the tag exists and left
                                   // null when it is absent.
                                   strokeCollections = new StrokeCollection();                    
                                   if (common.CheckTagExists("ImageStrokes", elem) && (elem.GetFirstElementByTagName("ImageStrokes").InnerText != null))                     
                                   {                        
                                       strokeCollections = (StrokeCollection)StrokeConvert.ConvertFrom(elem.GetFirstElementByTagName("ImageStrokes").InnerText);                        
                                       ObjNote.ImageStrokes = strokeCollections;                    
                                   }                    
                                   else                        
                                       ObjNote.ImageStrokes = null;                    
                                   // A creation date that ConvertDefaultStringToDate parses to the
                                   // fixed DateTime built here is replaced by the notes file's own
                                   // creation time. Other values go through ConvertStringToDate,
                                   // and an empty attribute gives the current time.
                                   if (element.GetAttribute("NoteCreationDate") != string.Empty)                    
                                   {                        
                                       if (common.ConvertDefaultStringToDate(element.GetAttribute("NoteCreationDate")) == new DateTime(2008, 05, 1, 10, 00, 00))
                                           ObjNote.NoteCreatedDate = File.GetCreationTime(CommonDataFunctions.NotesFile);
                                       else
                                           ObjNote.NoteCreatedDate = common.ConvertStringToDate(element.GetAttribute("NoteCreationDate"));                    
                                   }                    
                                   else                        
                                       ObjNote.NoteCreatedDate = System.DateTime.Now;                  
                                   // An empty update date becomes the current time. Like the
                                   // random positions, that value exists only in memory until the
                                   // note is saved.
                                   if (element.GetAttribute("NoteUpdationDate") != string.Empty)                        
                                       ObjNote.NoteUpdatedDate = common.ConvertStringToDate(element.GetAttribute("NoteUpdationDate"));                   
                                   else                        
                                       ObjNote.NoteUpdatedDate = DateTime.Now;                  
                                   // Durations are read with TimeSpan.Parse, so the text has to be
                                   // in the form TimeSpan's default ToString produces, such as
                                   // 00:01:30 for ninety seconds. Any other text throws, and the
                                   // note comes back as null.
                                   ObjNote.AudioDuration = (common.CheckTagExists("AudioDuration", elem)) ? (elem.GetFirstElementByTagName("AudioDuration").InnerText != null ? TimeSpan.Parse(elem.GetFirstElementByTagName("AudioDuration").InnerText) : TimeSpan.Zero) : TimeSpan.Zero;                    
                                   ObjNote.VideoDuration = (common.CheckTagExists("VideoDuration", elem)) ? (elem.GetFirstElementByTagName("VideoDuration").InnerText != null ? TimeSpan.Parse(elem.GetFirstElementByTagName("VideoDuration").InnerText) : TimeSpan.Zero) : TimeSpan.Zero;                    
                                   // Font and text color fall back to UserClass._FontFamily and
                                   // UserClass._PenColor, while note text and background fall back
                                   // to empty strings. Font keeps an empty tag's empty text as it
                                   // is, but text color treats an empty tag the same as an absent
                                   // one.
                                   ObjNote.NoteFont = (common.CheckTagExists("NoteFont", elem)) ? (elem.GetFirstElementByTagName("NoteFont").InnerText != null) ? elem.GetFirstElementByTagName("NoteFont").InnerText : UserClass._FontFamily : UserClass._FontFamily;                 
                                   ObjNote.NoteText = (common.CheckTagExists("NoteText", elem)) ? (elem.GetFirstElementByTagName("NoteText").InnerText != null) ? elem.GetFirstElementByTagName("NoteText").InnerText : string.Empty : string.Empty;                    
                                   ObjNote.NoteBGColor = (common.CheckTagExists("NoteBackgroundColor", elem)) ? (elem.GetFirstElementByTagName("NoteBackgroundColor").InnerText != null) ? elem.GetFirstElementByTagName("NoteBackgroundColor").InnerText : string.Empty : string.Empty;                    
                                   // IsTrashed and IsSmartLetExists go through Convert.ToBoolean,
                                   // which accepts True or False in any letter case. Empty or
                                   // absent tags give false, and any other text throws.
                                   ObjNote.IsTrashed = (common.CheckTagExists("IsTrashed", elem)) ? elem.GetFirstElementByTagName("IsTrashed").InnerText != null && elem.GetFirstElementByTagName("IsTrashed").InnerText != string.Empty ? Convert.ToBoolean(elem.GetFirstElementByTagName("IsTrashed").InnerText) : false : false;                    
                                   ObjNote.NoteTextColor = (common.CheckTagExists("NoteTextColor", elem)) ? elem.GetFirstElementByTagName("NoteTextColor").InnerText != null && elem.GetFirstElementByTagName("NoteTextColor").InnerText != string.Empty ? elem.GetFirstElementByTagName("NoteTextColor").InnerText : UserClass._PenColor : UserClass._PenColor;                    
                                   // The NoteStrokeImage text is turned back into an image by
                                   // StringToImage, the counterpart of the ImageToString call used
                                   // when saving. An empty or absent tag gives null.
                                   ObjNote.ImageFromStroke = (common.CheckTagExists("NoteStrokeImage", elem)) ? elem.GetFirstElementByTagName("NoteStrokeImage").InnerText != null && elem.GetFirstElementByTagName("NoteStrokeImage").InnerText != string.Empty ? CommonDataFunctions.StringToImage(elem.GetFirstElementByTagName("NoteStrokeImage").InnerText) : null : null;                    
                                   // Voice and video names are stored without a folder and get one
                                   // prepended here, so AudioInfo Voice_4.wav becomes
                                   // AudioPath\Voice_4.wav. Empty or absent tags leave an empty
                                   // string, which the type filters in GetNotes test with Trim.
                                   ObjNote.VoiceFileName = (common.CheckTagExists("AudioInfo", elem)) ? elem.GetFirstElementByTagName("AudioInfo").InnerText != null && elem.GetFirstElementByTagName("AudioInfo").InnerText != string.Empty ? CommonDataFunctions.AudioPath + "\\" + elem.GetFirstElementByTagName("AudioInfo").InnerText : string.Empty : string.Empty;                    
                                   ObjNote.VideoFileName = (common.CheckTagExists("VideoInfo", elem)) ? elem.GetFirstElementByTagName("VideoInfo").InnerText != null && elem.GetFirstElementByTagName("VideoInfo").InnerText != string.Empty ? CommonDataFunctions.VideosPath + "\\" + elem.GetFirstElementByTagName("VideoInfo").InnerText : string.Empty : string.Empty;                    
                                   ObjNote.ImageFileName = (common.CheckTagExists("ImageInfo", elem)) ? elem.GetFirstElementByTagName("ImageInfo").InnerText != null && elem.GetFirstElementByTagName("ImageInfo").InnerText != string.Empty ? elem.GetFirstElementByTagName("ImageInfo").InnerText : string.Empty : string.Empty;                    
                                   ObjNote.IsSmartLetExists = (common.CheckTagExists("IsSmartLetExists", elem)) ? elem.GetFirstElementByTagName("IsSmartLetExists").InnerText != null && elem.GetFirstElementByTagName("IsSmartLetExists").InnerText != string.Empty ? Convert.ToBoolean(elem.GetFirstElementByTagName("IsSmartLetExists").InnerText) : false : false;                    
                                   // The image folder depends on the state. A Snap note with
                                   // ImageInfo Image_4.bmp resolves to ImagesPath\Image_4.bmp,
                                   // while any other state resolves to VideosPath\Image_4.bmp.
                                   // This runs after NoteState is parsed, so the two steps must
                                   // stay in this order.
                                   if (ObjNote.ImageFileName.Trim() != string.Empty)                    
                                   {                        
                                       ObjNote.ImageFileName = ObjNote.NoteState == NoteObject.NoteType.Snap ? CommonDataFunctions.ImagesPath + "\\" + ObjNote.ImageFileName : CommonDataFunctions.VideosPath + "\\" + ObjNote.ImageFileName;                    
                                   }                    
                                   return ObjNote;                
                               }                
                               return null;            
                           }            
                           return null;        
                       }        
                       catch (Exception exc)        
                       {            
                           ExceptionLogger.AppendToLog(exc);            
                           return null;        
                       }    
                   
           }


       /// <summary>
        /// Get Notes For Medium Small View
        /// </summary>
        public List<NoteObject> GetNotesForMediumSmallView(int Count)
        {
            // Created before the try so that the catch can return the notes gathered up to a
            // failure instead of null.
            List<NoteObject> lstNotes = new List<NoteObject>();
            try
            {
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                int intCount = 0;
                if (xdocNote != null)
                {
                    XmlElement element = xdocNote.DocumentElement;
                    // Selects the Note elements whose IsTrashed child text is exactly False, in
                    // document order with no sorting. The match is case-sensitive, which suits the
                    // True and False text that bool.ToString writes. Notes with no IsTrashed child
                    // are not selected.
                    XmlNodeList lstNode = element.SelectNodes("/DataRoot/Note[IsTrashed=\"False\"]");
                    if (lstNode != null)
                    {
                        if (lstNode.Count > 0)
                        {
                            for (int i = 0; i <= lstNode.Count - 1; i++)
                            {
                                // Count -1 reads every match. Otherwise the loop stops once Count
                                // notes are added, so Count 3 over ten matches returns the first
                                // three in file order.
                                if (Count != -1 && intCount == Count)
                                {
                                    break;
                                }
                                XmlElement Nodeelement = (XmlElement)lstNode.Item(i);
                                // Each note is parsed again through GetNoteById, which reloads the
                                // notes file. It is then recorded in the recent cache, so listing
                                // notes this way also writes to the recent cache file.
                                NoteObject objNoteObject = GetNoteById(Convert.ToInt32(Nodeelement.GetAttribute("Id")));
                                lstNotes.Add(objNoteObject);
                                SaveNotesInRecentCacheFile(objNoteObject);
                                intCount++;
                            }
                        }
                    }
                }

                return lstNotes;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return lstNotes;
            }
        }

        /// <summary>
        /// Adds an Object element, with id set to the note Id and type set to Notes, under the User
        /// element whose Id is 1001 in the recent cache file. That User element is created if
        /// absent. The file is saved only when an entry is added, so a note already listed leaves
        /// the file untouched. Nothing happens when the cache file cannot be loaded. This method
        /// catches no exceptions, so failures reach the caller.
        /// </summary>
        public void SaveNotesInRecentCacheFile(NoteObject objNote)
        {
            XmlDocument xmlCache = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);
            if (xmlCache != null)
            {
                XmlElement root = xmlCache.DocumentElement;
                XmlElement elem = xmlCache.DocumentElement;
                elem = (XmlElement)root.SelectSingleNode("/DataRoot/User[@Id='1001']");
                if (elem == null)
                {
                    elem = xmlCache.CreateElement("User");
                    XmlAttribute attUserID = xmlCache.CreateAttribute("Id");
                    attUserID.Value = "1001";
                    elem.SetAttributeNode(attUserID);
                    root.AppendChild(elem);
                }

                // GetElementsByTagName searches all descendants of the User element. An Object
                // without an id or type attribute throws when its Value is read.
                XmlNodeList lst = elem.GetElementsByTagName("Object");
                bool boolExists = false;
                if (lst.Count > 0)
                {
                    // The scan keeps going after a match, so a listed note is found at any
                    // position. For example, entries 3, 8 and 5 with note 8 set boolExists, and
                    // nothing is appended.
                    for (int i = 0; i <= lst.Count - 1; i++)
                        if (lst.Item(i).Attributes["id"].Value == objNote.NoteID.ToString() && lst.Item(i).Attributes["type"].Value == "Notes")
                            boolExists = true;
                }
                if (!boolExists)
                {
                    XmlElement elemNote = xmlCache.CreateElement("Object");
                    XmlAttribute attnoteID = xmlCache.CreateAttribute("id");
                    attnoteID.Value = objNote.NoteID.ToString();
                    XmlAttribute atttype = xmlCache.CreateAttribute("type");
                    atttype.Value = "Notes";
                    elemNote.SetAttributeNode(attnoteID);
                    elemNote.SetAttributeNode(atttype);
                    elem.AppendChild(elemNote);
                    xmlCache.Save(CommonDataFunctions.RecentCacheFile);
                }
            }
        }

        /// <summary>
        /// Writes a note into the notes file. An existing Note element with the same Id is updated
        /// child by child; otherwise a new element is appended. After saving, the document becomes
        /// the shared xmlNotesDocument, and when the smartlet flag ends up True the smartlet files
        /// are rebuilt or cleared. Returns false when the file or note is null or the main save
        /// throws. Errors in the smartlet part are only logged, and the method still returns true.
        /// </summary>
        public bool SaveNote(NoteObject objNote)
        {
            try
            {
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNote != null && objNote != null)
                {
                    XmlElement element = xdocNote.DocumentElement;
                    element = (XmlElement)element.SelectSingleNode("/DataRoot/Note[@Id='" + Convert.ToInt32(objNote.NoteID) + "']");
                    if (element != null)
                    {
                        // Every field below follows one pattern: overwrite the first child with
                        // that tag, or append a new child when there is none. Older records
                        // therefore gain any absent fields on their next save.
                        XmlElementEx elem = new XmlElementEx(element);
                        element.SetAttribute("X", common.ConvertPositionToString(objNote.PositionX));
                        element.SetAttribute("Y", common.ConvertPositionToString(objNote.PositionY));
                        // The update date comes from the caller's object, not from the clock. The
                        // new-note branch below stamps DateTime.Now instead.
                        element.SetAttribute("NoteUpdationDate", common.ConvertDateToString(objNote.NoteUpdatedDate));
                        // Values are assigned through InnerXml, which parses them as markup.
                        // AuthorName and NoteText pass through ModifyString first, while color and
                        // font text are assigned as given. Text that is not well-formed XML throws
                        // into the outer catch, and the method returns false.
                        if (common.CheckTagExists("AuthorName", elem))
                            elem.GetFirstElementByTagName("AuthorName").InnerXml = CommonDataFunctions.ModifyString(objNote.AuthorName);
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("AuthorName");
                            _elem.InnerXml = CommonDataFunctions.ModifyString(objNote.AuthorName);
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteText", elem))
                            elem.GetFirstElementByTagName("NoteText").InnerXml = CommonDataFunctions.ModifyString(objNote.NoteText);
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteText");
                            _elem.InnerXml = CommonDataFunctions.ModifyString(objNote.NoteText);
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteTextColor", elem))
                            elem.GetFirstElementByTagName("NoteTextColor").InnerXml = objNote.NoteTextColor;
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteTextColor");
                            _elem.InnerXml = objNote.NoteTextColor;
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteFont", elem))
                            elem.GetFirstElementByTagName("NoteFont").InnerXml = objNote.NoteFont;
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteFont");
                            _elem.InnerXml = objNote.NoteFont;
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteBackgroundColor", elem))
                            elem.GetFirstElementByTagName("NoteBackgroundColor").InnerXml = objNote.NoteBGColor == null ? string.Empty : Convert.ToString(objNote.NoteBGColor);
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteBackgroundColor");
                            _elem.InnerXml = objNote.NoteBGColor == null ? string.Empty : Convert.ToString(objNote.NoteBGColor);
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteCreatedByUser", elem))
                            elem.GetFirstElementByTagName("NoteCreatedByUser").InnerXml = objNote.NoteCreatedByUser.ToString();
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteCreatedByUser");
                            _elem.InnerXml = objNote.NoteCreatedByUser.ToString();
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteLastEditedBy", elem))
                            elem.GetFirstElementByTagName("NoteLastEditedBy").InnerXml = objNote.NoteLastEditedByUser.ToString();
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteLastEditedBy");
                            _elem.InnerXml = objNote.NoteLastEditedByUser.ToString();
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("IsTrashed", elem))
                            elem.GetFirstElementByTagName("IsTrashed").InnerXml = objNote.IsTrashed.ToString();
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("IsTrashed");
                            _elem.InnerXml = objNote.IsTrashed.ToString();
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteState", elem))
                            elem.GetFirstElementByTagName("NoteState").InnerXml = objNote.NoteState.ToString();
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteState");
                            _elem.InnerXml = objNote.NoteState.ToString();
                            element.AppendChild(_elem);
                        }
                        StrokeCollectionConverter StrokeConvert = new StrokeCollectionConverter();
                        string stringStrokeCollection = StrokeConvert.ConvertToString(objNote.StrokeCollections);
                        if (common.CheckTagExists("StrokeCollection", elem))
                            elem.GetFirstElementByTagName("StrokeCollection").InnerXml = stringStrokeCollection;

                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("StrokeCollection");
                            _elem.InnerXml = stringStrokeCollection;
                            element.AppendChild(_elem);
                        }
                        stringStrokeCollection = StrokeConvert.ConvertToString(objNote.ImageStrokes);
                        if (common.CheckTagExists("ImageStrokes", elem))
                            elem.GetFirstElementByTagName("ImageStrokes").InnerXml = stringStrokeCollection;
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("ImageStrokes");
                            _elem.InnerXml = stringStrokeCollection;
                            element.AppendChild(_elem);
                        }
                        // Only the file part is stored, meaning the text after the last backslash.
                        // C:\Data\Audio\Voice_4.wav becomes Voice_4.wav, and a name with no
                        // backslash is kept whole because LastIndexOf gives -1 and the substring
                        // starts at 0. The readers add the folder back when loading, and a null
                        // name stores an empty string.
                        if (common.CheckTagExists("AudioInfo", elem))
                            elem.GetFirstElementByTagName("AudioInfo").InnerXml = objNote.VoiceFileName == null ? string.Empty : Convert.ToString(objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf("\\") + 1));
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("AudioInfo");
                            _elem.InnerXml = objNote.VoiceFileName == null ? string.Empty : Convert.ToString(objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf("\\") + 1));
                            element.AppendChild(_elem);
                        }
                        // Durations are written with TimeSpan's default text, which TimeSpan.Parse
                        // in the readers accepts back.
                        if (common.CheckTagExists("AudioDuration", elem))
                        {
                            XmlNode _elem = elem.GetFirstElementByTagName("AudioDuration");
                            TimeSpan t = objNote.AudioDuration;
                            _elem.InnerXml = Convert.ToString(objNote.AudioDuration);
                        }
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("AudioDuration");
                            TimeSpan t = objNote.AudioDuration;
                            _elem.InnerXml = Convert.ToString(objNote.AudioDuration);
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("VideoInfo", elem))
                            elem.GetFirstElementByTagName("VideoInfo").InnerXml = objNote.VideoFileName == null ? string.Empty : Convert.ToString(objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf("\\") + 1));
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("VideoInfo");
                            _elem.InnerXml = objNote.VideoFileName == null ? string.Empty : Convert.ToString(objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf("\\") + 1));
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("VideoDuration", elem))
                        {
                            XmlNode _elem = elem.GetFirstElementByTagName("VideoDuration");
                            TimeSpan t = objNote.VideoDuration;
                            _elem.InnerXml = Convert.ToString(objNote.VideoDuration);
                        }
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("VideoDuration");
                            TimeSpan t = objNote.VideoDuration;
                            _elem.InnerXml = Convert.ToString(objNote.VideoDuration);
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("ImageInfo", elem))
                            elem.GetFirstElementByTagName("ImageInfo").InnerXml = objNote.ImageFileName == null ? string.Empty : Convert.ToString(objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf("\\") + 1));
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("ImageInfo");
                            _elem.InnerXml = objNote.ImageFileName == null ? string.Empty : Convert.ToString(objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf("\\") + 1));
                            element.AppendChild(_elem);
                        }

                        // Scales below 0.63 are raised to 0.63 before writing, and the caller's
                        // NoteObject is changed as well. A ScaleX of 0.4 is stored as 0.63 and
                        // left that way on the object, while 1.2 passes through unchanged.
                        if (objNote.ScaleY < 0.63)
                        {
                            objNote.ScaleY = 0.63;
                        }

                        if (objNote.ScaleX < 0.63)
                        {
                            objNote.ScaleX = 0.63;
                        }

                        // en-US formatting keeps a dot as the decimal separator, so the en-US
                        // parse in the readers reads back the same number.
                        if (common.CheckTagExists("NoteScaleY", elem))
                            elem.GetFirstElementByTagName("NoteScaleY").InnerXml = objNote.ScaleY.ToString(new CultureInfo("en-US"));
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteScaleY");
                            _elem.InnerXml = objNote.ScaleY.ToString(new CultureInfo("en-US"));
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteScaleX", elem))
                            elem.GetFirstElementByTagName("NoteScaleX").InnerXml = objNote.ScaleX.ToString(new CultureInfo("en-US"));
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteScaleX");
                            _elem.InnerXml = objNote.ScaleX.ToString(new CultureInfo("en-US"));
                            element.AppendChild(_elem);
                        }
                        if (common.CheckTagExists("NoteStrokeImage", elem))
                            elem.GetFirstElementByTagName("NoteStrokeImage").InnerXml = CommonDataFunctions.ImageToString(objNote.ImageFromStroke);
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("NoteStrokeImage");
                            _elem.InnerXml = CommonDataFunctions.ImageToString(objNote.ImageFromStroke);
                            element.AppendChild(_elem);
                        }
                        // When the global IsRemovedFromSmartCenter is set, False is written
                        // regardless of the note's own flag, and the smartlet step after the save
                        // is then skipped.
                        string strIsSmartLetExists = string.Empty;
                        if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter)
                            strIsSmartLetExists = "False";
                        else
                            strIsSmartLetExists = objNote.IsSmartLetExists.ToString();
                        if (common.CheckTagExists("IsSmartLetExists", elem))
                            elem.GetFirstElementByTagName("IsSmartLetExists").InnerXml = strIsSmartLetExists;
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("IsSmartLetExists");
                            _elem.InnerXml = strIsSmartLetExists;
                            element.AppendChild(_elem);
                        }
                        // The notes file is saved before the smartlet work starts, so a failure
                        // there cannot undo the note update. The saved document then replaces the
                        // shared cache that GetAllNotes reads.
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        xmlNotesDocument = xdocNote;

                        // Runs only when the text is True in any letter case, which is what
                        // bool.ToString yields for a set flag.
                        if (!(string.IsNullOrEmpty(strIsSmartLetExists)) && strIsSmartLetExists.ToLowerInvariant() == "true")
                        {
                            try
                            {
                                // IsSmartLetFileDeletedFromApp is held true while smartlet files
                                // are deleted and rewritten, and is reset to false once the branch
                                // finishes without an exception.
                                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;
                                // SmartLetNoteID 0 rebuilds Note_<NoteID>.xml in strSmartLetPath
                                // and refreshes the shared smartlet file. Any other value deletes
                                // the files named after SmartLetNoteID and raises
                                // IsNewSmartLetFileNeeded instead.
                                if (objNote.SmartLetNoteID == 0)
                                {
                                    string strApplicationImagesPath = CommonDataFunctions.strSmartLetImagePath + "\\" + "Image_" + objNote.NoteID.ToString() + ".jpg";
                                    string strApplicationPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + objNote.NoteID.ToString() + ".xml";
                                    FileStream fStreamRoot = null;
                                    StreamWriter sWriterRoot = null;
                                    try
                                    {
                                        // The file is deleted first and then rewritten with the
                                        // CreateSampleDataRoot text, which gives
                                        // CreateSampleDataFile a fresh document to fill.
                                        if (File.Exists(strApplicationPath))
                                        {
                                            File.Delete(strApplicationPath);
                                        }
                                        if (!File.Exists(strApplicationPath))
                                        {
                                            fStreamRoot = new FileStream(strApplicationPath, FileMode.Create);
                                            sWriterRoot = new StreamWriter(fStreamRoot);
                                            sWriterRoot.Write(CommonDataFunctions.CreateSampleDataRoot());
                                            sWriterRoot.Close();
                                        }
                                        // CreateSampleDataFile returns the image text built for
                                        // the smartlet, and that value is passed below as
                                        // strImageFromStroke. Errors in this block are dropped by
                                        // the empty catch, and the finally closes the writer and
                                        // the stream however the block ends.
                                        strApplicationImagesPath = CreateSampleDataFile(strApplicationPath, objNote);
                                    }
                                    catch { }
                                    finally
                                    {
                                        if (sWriterRoot != null)
                                        {
                                            sWriterRoot.Close();
                                            sWriterRoot = null;
                                        }
                                        if (fStreamRoot != null)
                                        {
                                            fStreamRoot.Close();
                                            fStreamRoot = null;
                                        }
                                    }

                                    // The shared smartlet file is loaded again after
                                    // CreateSampleDataFile has written to it, and the same note is
                                    // upserted once more using the image text returned above.
                                    XmlDocument xdocSmartLetNote = common.LoadXMLFile(CommonDataFunctions.NotesSmartLetFile);
                                    if (xdocSmartLetNote != null && objNote != null)
                                    {

                                        SaveXMLForSmartlet(xdocSmartLetNote, objNote, CommonDataFunctions.NotesSmartLetFile, strApplicationImagesPath);
                                    }
                                    xdocSmartLetNote.Save(CommonDataFunctions.NotesSmartLetFile);

                                }
                                else
                                {

                                    // These paths are built from SmartLetNoteID rather than
                                    // NoteID. The .xml, .xres and .jpg files are deleted if
                                    // present, and any delete error is ignored by the empty catch.
                                    string strApplicationImagesPath = CommonDataFunctions.strSmartLetImagePath + "\\" + "Image_" + objNote.SmartLetNoteID.ToString() + ".jpg";
                                    string strApplicationPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + objNote.SmartLetNoteID.ToString() + ".xml";
                                    string strXRESPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + objNote.SmartLetNoteID.ToString() + ".xres";

                                    try
                                    {
                                        if (File.Exists(strApplicationPath))
                                        {
                                            File.Delete(strApplicationPath);
                                        }
                                        if (File.Exists(strXRESPath))
                                        {
                                            File.Delete(strXRESPath);
                                        }
                                        if (File.Exists(strApplicationImagesPath))
                                        {
                                            File.Delete(strApplicationImagesPath);
                                        }
                                    }
                                    catch { }
                                    // Reached whether or not the deletes succeeded, because the
                                    // empty catch lets control continue either way.
                                    BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded = true;
                                }
                                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                            }
                            catch (Exception exception)
                            {
                                ExceptionLogger.AppendToLog(exception);
                            }
                        }

                        return true;

                    }
                    else
                    {
                        // No Note has this Id, so a new element is built. The recent cache entry
                        // is written first, before the notes file is touched, so that entry exists
                        // even if building the element throws later.
                        XmlElement rootelement = xdocNote.DocumentElement;
                        element = xdocNote.CreateElement("Note");

                        SaveNotesInRecentCacheFile(objNote);
                        XmlAttribute attnoteID = xdocNote.CreateAttribute("Id");
                        attnoteID.Value = objNote.NoteID.ToString();
                        element.SetAttributeNode(attnoteID);
                        XmlAttribute attX = xdocNote.CreateAttribute("X");
                        attX.Value = common.ConvertPositionToString(objNote.PositionX);
                        element.SetAttributeNode(attX);
                        XmlAttribute attY = xdocNote.CreateAttribute("Y");
                        attY.Value = common.ConvertPositionToString(objNote.PositionY);
                        element.SetAttributeNode(attY);
                        // The creation date comes from the object, while the update date is
                        // stamped with the current time.
                        element.SetAttribute("NoteCreationDate", common.ConvertDateToString(objNote.NoteCreatedDate));
                        element.SetAttribute("NoteUpdationDate", common.ConvertDateToString(System.DateTime.Now));
                        string strIsSmartLetExists = string.Empty;
                        if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter)
                            strIsSmartLetExists = "False";
                        else
                            strIsSmartLetExists = objNote.IsSmartLetExists.ToString();
                        StrokeCollectionConverter StrokeConvert = new StrokeCollectionConverter();
                        string stringStrokeCollection = StrokeConvert.ConvertToString(objNote.StrokeCollections);
                        string stringImageStrokeCollection = StrokeConvert.ConvertToString(objNote.ImageStrokes);
                        // File names are cut to the part after the last backslash, and null or
                        // empty both give an empty string. This matches what the update branch
                        // stores.
                        string strVoiceFileName = objNote.VoiceFileName == null ? string.Empty : objNote.VoiceFileName == string.Empty ? string.Empty : objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf("\\") + 1);
                        string strVideoFileName = objNote.VideoFileName == null ? string.Empty : objNote.VideoFileName == string.Empty ? string.Empty : objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf("\\") + 1);
                        string strImageFileName = objNote.ImageFileName == null ? string.Empty : objNote.ImageFileName == string.Empty ? string.Empty : objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf("\\") + 1);
                        // The whole child list is written as one InnerXml string. Any value that
                        // is not well-formed markup throws here before the append, so the file is
                        // left unchanged and the method returns false. Scale values are written as
                        // given, without the 0.63 floor of the update branch, and the background
                        // color goes through ModifyString here.
                        element.InnerXml = "<NoteScaleY>" + objNote.ScaleY.ToString(new CultureInfo("en-US")) + "</NoteScaleY>" + "<NoteScaleX>" + objNote.ScaleX.ToString(new CultureInfo("en-US")) + "</NoteScaleX>" + "<AuthorName>" + CommonDataFunctions.ModifyString(objNote.AuthorName) + "</AuthorName>" + "<NoteText>" + CommonDataFunctions.ModifyString(objNote.NoteText) + "</NoteText>" + "<NoteTextColor>" + objNote.NoteTextColor + "</NoteTextColor>" + "<NoteFont>" + objNote.NoteFont + "</NoteFont>" + "<NoteBackgroundColor>" + CommonDataFunctions.ModifyString(objNote.NoteBGColor) + "</NoteBackgroundColor>" + "<NoteCreatedByUser>" + objNote.NoteCreatedByUser.ToString() + "</NoteCreatedByUser>" + "<NoteLastEditedBy>" + objNote.NoteLastEditedByUser.ToString() + "</NoteLastEditedBy>" + "<NoteState>" + objNote.NoteState.ToString() + "</NoteState>" + "<IsTrashed>" + objNote.IsTrashed.ToString() + "</IsTrashed>" + "<StrokeCollection>" + stringStrokeCollection + "</StrokeCollection>" + "<ImageStrokes>" + stringImageStrokeCollection + "</ImageStrokes>" + "<NoteStrokeImage>" + CommonDataFunctions.ImageToString(objNote.ImageFromStroke) + "</NoteStrokeImage>" + "<AudioDuration>" + objNote.AudioDuration.ToString() + "</AudioDuration>" + "<VideoDuration>" + objNote.VideoDuration.ToString() + "</VideoDuration>" + "<AudioInfo>" + strVoiceFileName + "</AudioInfo>" + "<VideoInfo>" + strVideoFileName + "</VideoInfo>" + "<ImageInfo>" + strImageFileName + "</ImageInfo>" + "<IsSmartLetExists>" + strIsSmartLetExists + "</IsSmartLetExists>";
                        rootelement.AppendChild(element);
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        xmlNotesDocument = xdocNote;
                        if (!(string.IsNullOrEmpty(strIsSmartLetExists)) && strIsSmartLetExists.ToLowerInvariant() == "true")
                        {
                            try
                            {
                                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;
                                if (objNote.SmartLetNoteID == 0)
                                {
                                    string strApplicationImagesPath = CommonDataFunctions.strSmartLetImagePath + "\\" + "Image_" + objNote.NoteID.ToString() + ".jpg";
                                    string strApplicationPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + objNote.NoteID.ToString() + ".xml";
                                    FileStream fStreamRoot = null;
                                    StreamWriter sWriterRoot = null;
                                    try
                                    {
                                        if (File.Exists(strApplicationPath))
                                        {
                                            File.Delete(strApplicationPath);
                                        }
                                        if (!File.Exists(strApplicationPath))
                                        {
                                            fStreamRoot = new FileStream(strApplicationPath, FileMode.Create);
                                            sWriterRoot = new StreamWriter(fStreamRoot);
                                            sWriterRoot.Write(CommonDataFunctions.CreateSampleDataRoot());
                                            sWriterRoot.Close();
                                        }
                                        strApplicationImagesPath = CreateSampleDataFile(strApplicationPath, objNote);
                                    }
                                    catch { }
                                    finally
                                    {
                                        if (sWriterRoot != null)
                                        {
                                            sWriterRoot.Close();
                                            sWriterRoot = null;
                                        }
                                        if (fStreamRoot != null)
                                        {
                                            fStreamRoot.Close();
                                            fStreamRoot = null;
                                        }
                                    }

                                    XmlDocument xdocSmartLetNote = common.LoadXMLFile(CommonDataFunctions.NotesSmartLetFile);
                                    if (xdocSmartLetNote != null && objNote != null)
                                    {

                                        SaveXMLForSmartlet(xdocSmartLetNote, objNote, CommonDataFunctions.NotesSmartLetFile, strApplicationImagesPath);
                                    }
                                    xdocSmartLetNote.Save(CommonDataFunctions.NotesSmartLetFile);

                                }
                                else
                                {
                                    // In this branch the flag is raised before the deletes, and
                                    // the files removed are again named after SmartLetNoteID.
                                    BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded = true;
                                    string strApplicationImagesPath = CommonDataFunctions.strSmartLetImagePath + "\\" + "Image_" + objNote.SmartLetNoteID.ToString() + ".jpg";
                                    string strApplicationPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + objNote.SmartLetNoteID.ToString() + ".xml";
                                    string strXRESPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + objNote.SmartLetNoteID.ToString() + ".xres";
                                    try
                                    {
                                        if (File.Exists(strApplicationPath))
                                        {
                                            File.Delete(strApplicationPath);
                                        }
                                        if (File.Exists(strXRESPath))
                                        {
                                            File.Delete(strXRESPath);
                                        }
                                        if (File.Exists(strApplicationImagesPath))
                                        {
                                            File.Delete(strApplicationImagesPath);
                                        }
                                    }
                                    catch { }
                                }
                                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                            }
                            catch (Exception exception)
                            {
                                ExceptionLogger.AppendToLog(exception);
                            }
                        }
                        return true;
                    }
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }
 

        /// <summary>
        /// Writes the note's stroke image as a JPEG named Note_&lt;Id&gt;.jpg under
        /// strAppDataPath\NoteFiles, creating the folders first. This happens only when the
        /// IsNoteImageRequired app setting is true in any letter case. If the setting is absent,
        /// ToLower throws on null, and that is logged like any other failure. An existing file with
        /// the same name is overwritten by File.Create.
        /// </summary>
        private void SaveNoteImageToExport(NoteObject Note)
        {
            try
            {
                if (System.Configuration.ConfigurationManager.AppSettings["IsNoteImageRequired"].ToLower() == "true")
                {
                    if (!System.IO.Directory.Exists(CommonDataFunctions.strAppTouchSmartDataPath))
                        System.IO.Directory.CreateDirectory(CommonDataFunctions.strAppTouchSmartDataPath);
                    if (!System.IO.Directory.Exists(CommonDataFunctions.strAppDataPath))
                        System.IO.Directory.CreateDirectory(CommonDataFunctions.strAppDataPath);
                    if (!System.IO.Directory.Exists(CommonDataFunctions.strAppDataPath + "\\NoteFiles"))
                        System.IO.Directory.CreateDirectory(CommonDataFunctions.strAppDataPath + "\\NoteFiles");
                    string strFileName = "Note_" + Note.NoteID.ToString() + ".jpg";
                    BitmapEncoder bitmapEncoder = new JpegBitmapEncoder();
                    // The image must be a BitmapSource. The as cast yields null for anything else,
                    // and BitmapFrame.Create then throws into the catch.
                    bitmapEncoder.Frames.Add(BitmapFrame.Create(Note.ImageFromStroke as System.Windows.Media.Imaging.BitmapSource));
                    string strPath = CommonDataFunctions.strAppDataPath + "\\NoteFiles\\" + strFileName;                    
                    using (System.IO.Stream stream = System.IO.File.Create(strPath))                        

                        bitmapEncoder.Save(stream); 
                }
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
            }
        }

        /// <summary>
        /// Deletes a note's media files by fixed names and extensions, then removes its Note
        /// element from the notes file and its entry from the recent cache. Errors while deleting
        /// media files are logged but do not stop the XML removal. Returns true only when the Note
        /// element was found and removed.
        /// </summary>
        public bool DeleteNote(int NoteId)
        {
            try
            {
                try
                {

                    if (File.Exists(CommonDataFunctions.AudioPath + "\\Voice_" + NoteId.ToString() + ".wav"))
                    {
                        // The attributes are reset to Normal before deleting the voice file,
                        // because a read-only file cannot be deleted.
                        FileInfo fiAudio = new FileInfo(CommonDataFunctions.AudioPath + "\\Voice_" + NoteId.ToString() + ".wav");
                        fiAudio.Attributes = FileAttributes.Normal;
                        fiAudio.Delete();
                        fiAudio.Refresh();
                    }

                    // Only these fixed names are tried here. The overload below takes the
                    // extensions from the note's stored file names instead.
                    if (File.Exists(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ".wmv"))
                        File.Delete(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ".wmv");

                    if (File.Exists(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ".bmp"))
                        File.Delete(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ".bmp");

                    if (File.Exists(CommonDataFunctions.ImagesPath + "\\Image_" + NoteId.ToString() + ".bmp"))
                        File.Delete(CommonDataFunctions.ImagesPath + "\\Image_" + NoteId.ToString() + ".bmp");
                }
                catch (Exception exc)
                {
                    ExceptionLogger.AppendToLog(exc);
                }
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNote != null)
                {
                    XmlElement root = xdocNote.DocumentElement;
                    XmlNode node = root.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (node != null)
                    {
                        // RemoveChild on the root works because the XPath matches only Note
                        // elements directly under DataRoot.
                        root.RemoveChild(node);
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        // Refreshing the shared cache keeps GetAllNotes from returning the deleted
                        // note.
                        xmlNotesDocument = xdocNote;
                        XmlDocument xmlCache = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);
                        XmlElement rootCache = xmlCache.DocumentElement;
                        XmlElement elem = xmlCache.DocumentElement;
                        elem = (XmlElement)rootCache.SelectSingleNode("/DataRoot/User[@Id='1001']");
                        XmlElement elemValue = xmlCache.DocumentElement;
                        // The Object entry is matched by id and type Notes under any User element,
                        // and is then removed from the User 1001 element.
                        elemValue = (XmlElement)rootCache.SelectSingleNode("/DataRoot/User/Object[@id='" + NoteId + "'and @type='Notes']");
                        if (elemValue != null)
                        {
                            elem.RemoveChild(elemValue);
                            xmlCache.Save(CommonDataFunctions.RecentCacheFile);

                        }

                        return true;
                    }
                    else
                        return false;

                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }
        /// <summary>
        /// Performs the same removal as the other DeleteNote overload, but each media extension is
        /// taken from the matching file-name argument and lower-cased. A null or empty name skips
        /// that kind of file. Errors while deleting files are swallowed without being logged.
        /// </summary>
        public bool DeleteNote(string VideoFileName, string ImageFileName, string VoiceFileName, int NoteId)
        {
            try
            {
                try
                {
                    if (!string.IsNullOrEmpty(VoiceFileName))
                    {
                        string AudioExtention = Path.GetExtension(VoiceFileName).Trim().ToLowerInvariant();
                        if (File.Exists(CommonDataFunctions.AudioPath + "\\Voice_" + NoteId.ToString() + AudioExtention))
                        {
                            FileInfo fiAudio = new FileInfo(CommonDataFunctions.AudioPath + "\\Voice_" + NoteId.ToString() + AudioExtention);
                            fiAudio.Attributes = FileAttributes.Normal;
                            fiAudio.Delete();
                            fiAudio.Refresh();
                        }
                    }

                    if (!string.IsNullOrEmpty(VideoFileName))
                    {
                        string VideoExtension = Path.GetExtension(VideoFileName).Trim().ToLowerInvariant();
                        if (File.Exists(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + VideoExtension))
                            File.Delete(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + VideoExtension);
                    }
                    if (!string.IsNullOrEmpty(ImageFileName))
                    {
                        // An image extension is tried in both folders. ImageFileName Image_4.BMP
                        // with NoteId 4 gives .bmp, so VideosPath\Video_4.bmp and
                        // ImagesPath\Image_4.bmp are both deleted if present. Only the extension
                        // of the argument is used; the base name always comes from NoteId.
                        string ImageExtension = Path.GetExtension(ImageFileName).Trim().ToLowerInvariant();
                        if (File.Exists(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ImageExtension))
                            File.Delete(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ImageExtension);

                        if (File.Exists(CommonDataFunctions.ImagesPath + "\\Image_" + NoteId.ToString() + ImageExtension))
                            File.Delete(CommonDataFunctions.ImagesPath + "\\Image_" + NoteId.ToString() + ImageExtension);
                    }
                }
                catch (Exception)
                {
                }
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNote != null)
                {
                    XmlElement root = xdocNote.DocumentElement;
                    XmlNode node = root.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (node != null)
                    {
                        root.RemoveChild(node);
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        xmlNotesDocument = xdocNote;
                        XmlDocument xmlCache = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);
                        XmlElement rootCache = xmlCache.DocumentElement;
                        XmlElement elem = xmlCache.DocumentElement;
                        elem = (XmlElement)rootCache.SelectSingleNode("/DataRoot/User[@Id='1001']");
                        XmlElement elemValue = xmlCache.DocumentElement;
                        elemValue = (XmlElement)rootCache.SelectSingleNode("/DataRoot/User/Object[@id='" + NoteId + "'and @type='Notes']");
                        if (elemValue != null)
                        {
                            elem.RemoveChild(elemValue);
                            xmlCache.Save(CommonDataFunctions.RecentCacheFile);

                        }

                        return true;
                    }
                    else
                        return false;

                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }

        /// <summary>
        /// Removes every smartlet file named after NoteId (.smartlet, .xml, .XRes and
        /// Image_&lt;Id&gt;.jpg), then removes the Note element from the shared smartlet file. It
        /// leaves the IsSmartLetExists flag in the main notes file unchanged; ChangeNoteByID clears
        /// that flag. Returns true only when the smartlet Note element was found and removed.
        /// </summary>
        public bool DeleteSmartLetNote(int NoteId)
        {
            try
            {
                try
                {

                    // The deletes run in order. The first one that throws skips the rest, and the
                    // empty catch lets the XML removal below go ahead.
                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;
                    string strApplicationPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + NoteId + ".smartlet";
                    if (!string.IsNullOrEmpty(strApplicationPath))
                    {
                        if (File.Exists(strApplicationPath))
                        {
                            File.Delete(strApplicationPath);
                        }
                    }

                    strApplicationPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + NoteId + ".xml";
                    if (!string.IsNullOrEmpty(strApplicationPath))
                    {
                        if (File.Exists(strApplicationPath))
                        {
                            File.Delete(strApplicationPath);
                        }
                    }
                    strApplicationPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + NoteId + ".XRes";
                    if (!string.IsNullOrEmpty(strApplicationPath))
                    {
                        if (File.Exists(strApplicationPath))
                        {
                            File.Delete(strApplicationPath);
                        }
                    }

                    strApplicationPath = CommonDataFunctions.strSmartLetImagePath + "\\" + "Image_" + NoteId + ".jpg";
                    if (!string.IsNullOrEmpty(strApplicationPath))
                    {
                        if (File.Exists(strApplicationPath))
                        {
                            File.Delete(strApplicationPath);
                        }
                    }
                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                }
                catch (Exception)
                {
                }
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesSmartLetFile);
                if (xdocNote != null)
                {
                    XmlElement root = xdocNote.DocumentElement;
                    XmlNode node = root.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (node != null)
                    {
                        root.RemoveChild(node);
                        xdocNote.Save(CommonDataFunctions.NotesSmartLetFile);
                        return true;
                    }
                    else
                        return false;

                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }

        /// <summary>
        /// A narrower variant of DeleteSmartLetNote that deletes only Note_&lt;Id&gt;.xml and
        /// Image_&lt;Id&gt;.jpg. Any .smartlet and .XRes files for that Id stay in place before the
        /// Note element is removed from the shared smartlet file.
        /// </summary>
        public bool DeleteSmartLetNoteAfterLaunch(int NoteId)
        {
            try
            {
                try
                {
                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;
                    string strApplicationPath = CommonDataFunctions.strSmartLetPath + "\\" + "Note_" + NoteId + ".xml";
                    if (!string.IsNullOrEmpty(strApplicationPath))
                    {
                        if (File.Exists(strApplicationPath))
                        {
                            File.Delete(strApplicationPath);
                        }
                    }
                    strApplicationPath = CommonDataFunctions.strSmartLetImagePath + "\\" + "Image_" + NoteId + ".jpg";
                    if (!string.IsNullOrEmpty(strApplicationPath))
                    {
                        if (File.Exists(strApplicationPath))
                        {
                            File.Delete(strApplicationPath);
                        }
                    }
                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                }
                catch (Exception)
                {
                }
                XmlDocument xdocNotes = common.LoadXMLFile(CommonDataFunctions.NotesSmartLetFile);
                if (xdocNotes != null)
                {
                    XmlElement root = xdocNotes.DocumentElement;
                    XmlNode node = root.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (node != null)
                    {
                        root.RemoveChild(node);
                        xdocNotes.Save(CommonDataFunctions.NotesSmartLetFile);
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }

        /// <summary>
        /// Loads the notes file fresh on every call and parses the Note with this Id into a
        /// NoteObject. It applies the same defaults as GetAllNotesById: a random position when X or
        /// Y is absent, the scale substitutions, GetFamilyID for absent users, Ink for unknown
        /// states, and folder prefixes on media names. Returns null for an unknown Id, an
        /// unloadable file or any logged exception.
        /// </summary>
        public NoteObject GetNoteById(int NoteId)
        {
            try
            {
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNote != null)
                {
                    NoteObject ObjNote = new NoteObject();
                    XmlElement element = xdocNote.DocumentElement;
                    element = (XmlElement)element.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (element != null)
                    {
                        XmlElementEx elem = new XmlElementEx(element);
                        ObjNote.NoteID = Convert.ToInt32(element.GetAttribute("Id"));
                        ObjNote.NoteName = "Note" + ObjNote.NoteID.ToString();
                        if (element.GetAttribute("X") != string.Empty)
                            ObjNote.PositionX = common.ConvertStringToPosition(element.GetAttribute("X").ToString());
                        else
                        {
                            Random random = new Random();
                            double randomPosX = random.Next(150, 800);
                            ObjNote.PositionX = randomPosX;
                        }
                        if (element.GetAttribute("Y") != string.Empty)
                            ObjNote.PositionY = common.ConvertStringToPosition(element.GetAttribute("Y").ToString());
                        else
                        {
                            Random random = new Random();
                            double randomPosY = random.Next(150, 600);
                            ObjNote.PositionY = randomPosY;
                        }
                        if (common.CheckTagExists("AuthorName", elem))
                        {
                            if (elem.GetFirstElementByTagName("AuthorName").InnerText != null && elem.GetFirstElementByTagName("AuthorName").InnerText != string.Empty)
                                ObjNote.AuthorName = elem.GetFirstElementByTagName("AuthorName").InnerText;
                            else
                                ObjNote.AuthorName = CommonDataFunctions.ModifyString(Environment.UserName);
                        }
                        if (common.CheckTagExists("NoteScaleY", elem))
                        {
                            if (elem.GetFirstElementByTagName("NoteScaleY").InnerText != null && elem.GetFirstElementByTagName("NoteScaleY").InnerText != string.Empty)
                            {
                                ObjNote.ScaleY = Convert.ToDouble(elem.GetFirstElementByTagName("NoteScaleY").InnerText, new CultureInfo("en-US"));
                                if (ObjNote.ScaleY == 0 || ObjNote.ScaleY == 0.28)
                                    ObjNote.ScaleY = 0.63;
                            }
                            else
                                ObjNote.ScaleY = 100;
                        }
                        if (common.CheckTagExists("NoteScaleX", elem))
                        {
                            if (elem.GetFirstElementByTagName("NoteScaleX").InnerText != null && elem.GetFirstElementByTagName("NoteScaleX").InnerText != string.Empty)
                            {
                                ObjNote.ScaleX = Convert.ToDouble(elem.GetFirstElementByTagName("NoteScaleX").InnerText, new CultureInfo("en-US"));
                                if (ObjNote.ScaleX == 0 || ObjNote.ScaleX == 0.28)
                                    ObjNote.ScaleX = 0.63;
                            }
                            else
                                ObjNote.ScaleX = 100;

                        }
                        if (common.CheckTagExists("NoteCreatedByUser", elem))
                        {
                            if (elem.GetFirstElementByTagName("NoteCreatedByUser").InnerText != null && elem.GetFirstElementByTagName("NoteCreatedByUser").InnerText != string.Empty)
                                ObjNote.NoteCreatedByUser = Convert.ToInt32(elem.GetFirstElementByTagName("NoteCreatedByUser").InnerText);
                            else
                                ObjNote.NoteCreatedByUser = common.GetFamilyID();
                        }
                        else
                            ObjNote.NoteCreatedByUser = common.GetFamilyID();
                        if (common.CheckTagExists("NoteLastEditedBy", elem))
                        {
                            if (elem.GetFirstElementByTagName("NoteLastEditedBy").InnerText != null && elem.GetFirstElementByTagName("NoteLastEditedBy").InnerText != string.Empty)
                                ObjNote.NoteLastEditedByUser = Convert.ToInt32(elem.GetFirstElementByTagName("NoteLastEditedBy").InnerText);
                            else
                                ObjNote.NoteLastEditedByUser = common.GetFamilyID();
                        }
                        else
                            ObjNote.NoteLastEditedByUser = common.GetFamilyID();
                        if (common.CheckTagExists("NoteState", elem))
                        {
                            if (elem.GetFirstElementByTagName("NoteState").InnerText != null)
                            {
                                string strNoteType = elem.GetFirstElementByTagName("NoteState").InnerText;
                                switch (strNoteType)
                                {
                                    case "Ink":
                                        ObjNote.NoteState = NoteObject.NoteType.Ink;
                                        break;
                                    case "Audio":
                                        ObjNote.NoteState = NoteObject.NoteType.Audio;
                                        break;
                                    case "Video":
                                        ObjNote.NoteState = NoteObject.NoteType.Video;
                                        break;
                                    case "Snap":
                                        ObjNote.NoteState = NoteObject.NoteType.Snap;
                                        break;
                                    default:
                                        ObjNote.NoteState = NoteObject.NoteType.Ink;
                                        break;

                                }

                            }
                            else
                                ObjNote.NoteState = NoteObject.NoteType.Ink;
                        }
                        else
                            ObjNote.NoteState = NoteObject.NoteType.Ink;
                        StrokeCollectionConverter StrokeConvert = new StrokeCollectionConverter();
                        StrokeCollection strokeCollections = new StrokeCollection();
                        if (common.CheckTagExists("StrokeCollection", elem) && (elem.GetFirstElementByTagName("StrokeCollection").InnerText != null))
                        {
                            strokeCollections = (StrokeCollection)StrokeConvert.ConvertFrom(elem.GetFirstElementByTagName("StrokeCollection").InnerText);
                            ObjNote.StrokeCollections = strokeCollections;
                        }
                        else
                            ObjNote.StrokeCollections = null;
                        strokeCollections = new StrokeCollection();
                        if (common.CheckTagExists("ImageStrokes", elem) && (elem.GetFirstElementByTagName("ImageStrokes").InnerText != null))
                        {
                            strokeCollections = (StrokeCollection)StrokeConvert.ConvertFrom(elem.GetFirstElementByTagName("ImageStrokes").InnerText);
                            ObjNote.ImageStrokes = strokeCollections;

                        }
                        else
                            ObjNote.ImageStrokes = null;

                        if (element.GetAttribute("NoteCreationDate") != string.Empty)
                        {
                            if (common.ConvertDefaultStringToDate(element.GetAttribute("NoteCreationDate")) == new DateTime(2008, 05, 1, 10, 00, 00))
                                ObjNote.NoteCreatedDate = File.GetCreationTime(CommonDataFunctions.NotesFile);
                            else
                                ObjNote.NoteCreatedDate = common.ConvertStringToDate(element.GetAttribute("NoteCreationDate"));
                        }
                        else
                            ObjNote.NoteCreatedDate = System.DateTime.Now;
                        if (element.GetAttribute("NoteUpdationDate") != string.Empty)
                            ObjNote.NoteUpdatedDate = common.ConvertStringToDate(element.GetAttribute("NoteUpdationDate"));
                        else
                            ObjNote.NoteUpdatedDate = DateTime.Now;
                        ObjNote.AudioDuration = (common.CheckTagExists("AudioDuration", elem)) ? (elem.GetFirstElementByTagName("AudioDuration").InnerText != null ? TimeSpan.Parse(elem.GetFirstElementByTagName("AudioDuration").InnerText) : TimeSpan.Zero) : TimeSpan.Zero;
                        ObjNote.VideoDuration = (common.CheckTagExists("VideoDuration", elem)) ? (elem.GetFirstElementByTagName("VideoDuration").InnerText != null ? TimeSpan.Parse(elem.GetFirstElementByTagName("VideoDuration").InnerText) : TimeSpan.Zero) : TimeSpan.Zero;
                        ObjNote.NoteFont = (common.CheckTagExists("NoteFont", elem)) ? (elem.GetFirstElementByTagName("NoteFont").InnerText != null) ? elem.GetFirstElementByTagName("NoteFont").InnerText : UserClass._FontFamily : UserClass._FontFamily;
                        ObjNote.NoteText = (common.CheckTagExists("NoteText", elem)) ? (elem.GetFirstElementByTagName("NoteText").InnerText != null) ? elem.GetFirstElementByTagName("NoteText").InnerText : string.Empty : string.Empty;
                        ObjNote.NoteBGColor = (common.CheckTagExists("NoteBackgroundColor", elem)) ? (elem.GetFirstElementByTagName("NoteBackgroundColor").InnerText != null) ? elem.GetFirstElementByTagName("NoteBackgroundColor").InnerText : string.Empty : string.Empty;
                        ObjNote.IsTrashed = (common.CheckTagExists("IsTrashed", elem)) ? elem.GetFirstElementByTagName("IsTrashed").InnerText != null && elem.GetFirstElementByTagName("IsTrashed").InnerText != string.Empty ? Convert.ToBoolean(elem.GetFirstElementByTagName("IsTrashed").InnerText) : false : false;
                        ObjNote.NoteTextColor = (common.CheckTagExists("NoteTextColor", elem)) ? elem.GetFirstElementByTagName("NoteTextColor").InnerText != null && elem.GetFirstElementByTagName("NoteTextColor").InnerText != string.Empty ? elem.GetFirstElementByTagName("NoteTextColor").InnerText : UserClass._PenColor : UserClass._PenColor;
                        ObjNote.ImageFromStroke = (common.CheckTagExists("NoteStrokeImage", elem)) ? elem.GetFirstElementByTagName("NoteStrokeImage").InnerText != null && elem.GetFirstElementByTagName("NoteStrokeImage").InnerText != string.Empty ? CommonDataFunctions.StringToImage(elem.GetFirstElementByTagName("NoteStrokeImage").InnerText) : null : null;
                        ObjNote.VoiceFileName = (common.CheckTagExists("AudioInfo", elem)) ? elem.GetFirstElementByTagName("AudioInfo").InnerText != null && elem.GetFirstElementByTagName("AudioInfo").InnerText != string.Empty ? CommonDataFunctions.AudioPath + "\\" + elem.GetFirstElementByTagName("AudioInfo").InnerText : string.Empty : string.Empty;
                        ObjNote.VideoFileName = (common.CheckTagExists("VideoInfo", elem)) ? elem.GetFirstElementByTagName("VideoInfo").InnerText != null && elem.GetFirstElementByTagName("VideoInfo").InnerText != string.Empty ? CommonDataFunctions.VideosPath + "\\" + elem.GetFirstElementByTagName("VideoInfo").InnerText : string.Empty : string.Empty;
                        ObjNote.ImageFileName = (common.CheckTagExists("ImageInfo", elem)) ? elem.GetFirstElementByTagName("ImageInfo").InnerText != null && elem.GetFirstElementByTagName("ImageInfo").InnerText != string.Empty ? elem.GetFirstElementByTagName("ImageInfo").InnerText : string.Empty : string.Empty;
                        ObjNote.IsSmartLetExists = (common.CheckTagExists("IsSmartLetExists", elem)) ? elem.GetFirstElementByTagName("IsSmartLetExists").InnerText != null && elem.GetFirstElementByTagName("IsSmartLetExists").InnerText != string.Empty ? Convert.ToBoolean(elem.GetFirstElementByTagName("IsSmartLetExists").InnerText) : false : false;
                        if (ObjNote.ImageFileName.Trim() != string.Empty)
                        {
                            ObjNote.ImageFileName = ObjNote.NoteState == NoteObject.NoteType.Snap ? CommonDataFunctions.ImagesPath + "\\" + ObjNote.ImageFileName : CommonDataFunctions.VideosPath + "\\" + ObjNote.ImageFileName;
                        }
                        return ObjNote;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return null;
            }
        }

        /// <summary>
        /// Returns the Id of the last Note in document order plus one. It returns 1 when the file
        /// has no Note elements and -1 when the file cannot be loaded. It uses the last element,
        /// not the largest Id, so Ids 3, 9 and 5 in that order give 6. A non-numeric last Id throws
        /// to the caller, since nothing here catches.
        /// </summary>
        public int GetNewNoteID()
        {
            XmlDocument xmlNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
            int NoteID = 1;
            if (xmlNote != null)
            {
                XmlElement node = xmlNote.DocumentElement;
                XmlNodeList nlist = node.SelectNodes("/DataRoot/Note");
                if (nlist != null && nlist.Count > 0)
                {
                    XmlNode _node = nlist[nlist.Count - 1];
                    NoteID = Convert.ToInt32(_node.Attributes["Id"].Value);
                    NoteID++;
                }
            }
            else
                return -1;
            return NoteID;
        }

        /// <summary>
        /// Sets the IsTrashed text to True or False, creating the tag if absent, then stamps the
        /// note's own NoteUpdatedDate as the update attribute and saves. The shared cache is
        /// refreshed. An unknown Id changes nothing, and exceptions, such as one from a null Note,
        /// reach the caller.
        /// </summary>
        public void ChangeNoteTrashState(NoteObject Note, bool TrashState)
        {
            XmlDocument xmlNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
            if (xmlNote != null)
            {
                XmlElement element = xmlNote.DocumentElement;
                element = (XmlElement)element.SelectSingleNode("/DataRoot/Note[@Id='" + Note.NoteID + "']");
                if (element != null)
                {
                    XmlElementEx elem = new XmlElementEx(element);
                    if (common.CheckTagExists("IsTrashed", elem))
                        elem.GetFirstElementByTagName("IsTrashed").InnerXml = TrashState.ToString();
                    else
                    {
                        XmlNode _elem = xmlNote.CreateElement("IsTrashed");
                        _elem.InnerXml = TrashState.ToString();
                        element.AppendChild(_elem);
                    }
                    element.SetAttribute("NoteUpdationDate", common.ConvertDateToString(Note.NoteUpdatedDate));
                    xmlNote.Save(CommonDataFunctions.NotesFile);
                    xmlNotesDocument = xmlNote;
                }
            }
        }

        /// <summary>
        /// Removes every Note whose IsTrashed text is true in any letter case, and returns true
        /// even when none matched. Notes without an IsTrashed tag are kept. Returns false when the
        /// file cannot be loaded, or after logging an exception.
        /// </summary>
        public bool DeleteAllTrashNotes()
        {
            try
            {
                XmlDocument doc = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (doc != null)
                {
                    XmlElement element = doc.DocumentElement;
                    XmlNodeList NotesList = element.SelectNodes("/DataRoot/Note");
                    for (int i = 0; i < NotesList.Count; i++)
                    {
                        if (NotesList[i] != null)
                        {
                            XmlElementEx elem = new XmlElementEx((XmlElement)NotesList[i]);
                            if (common.CheckTagExists("IsTrashed", elem))
                                if (elem.GetFirstElementByTagName("IsTrashed").InnerXml.ToString().ToLower() == "true")
                                {
                                    // The file is saved after every removal, so a failure partway
                                    // through leaves the earlier removals on disk.
                                    element.RemoveChild(NotesList[i]);
                                    doc.Save(CommonDataFunctions.NotesFile);
                                }
                        }
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }

        /// <summary>
        /// Writes only the position, update date and scales of one note, then saves and refreshes
        /// the shared cache. X and Y are written with Convert.ToString under en-US, so 120.5 is
        /// stored as 120.5 on any culture. Scales are written as given, without the 0.63 floor that
        /// SaveNote applies. An Id with no Note element leads to an exception that is logged, and
        /// the method returns false.
        /// </summary>
        public bool SaveNotesLocationSize(NoteObject note)
        {
            try
            {
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xmlDoc != null)
                {
                    XmlElement element = xmlDoc.DocumentElement;
                    element = (XmlElement)element.SelectSingleNode("/DataRoot/Note[@Id='" + note.NoteID + "']");
                    XmlElementEx elem = new XmlElementEx(element);
                    element.SetAttribute("X", Convert.ToString(note.PositionX, new CultureInfo("en-US")));
                    element.SetAttribute("Y", Convert.ToString(note.PositionY, new CultureInfo("en-US")));
                    element.SetAttribute("NoteUpdationDate", common.ConvertDateToString(note.NoteUpdatedDate));
                    if (common.CheckTagExists("NoteScaleY", elem))
                        elem.GetFirstElementByTagName("NoteScaleY").InnerXml = note.ScaleY.ToString(new CultureInfo("en-US"));
                    else
                    {
                        XmlNode _elem = xmlDoc.CreateElement("NoteScaleY");
                        _elem.InnerXml = note.ScaleY.ToString(new CultureInfo("en-US"));
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteScaleX", elem))
                        elem.GetFirstElementByTagName("NoteScaleX").InnerXml = note.ScaleX.ToString(new CultureInfo("en-US"));
                    else
                    {
                        XmlNode _elem = xmlDoc.CreateElement("NoteScaleX");
                        _elem.InnerXml = note.ScaleX.ToString(new CultureInfo("en-US"));
                        element.AppendChild(_elem);
                    }
                    xmlDoc.Save(CommonDataFunctions.NotesFile);
                    xmlNotesDocument = xmlDoc;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }

        /// <summary>
        /// Replaces the UserId list of a note in the assigned-user file. Existing UserId children
        /// are removed, or a Note element is created, and then one UserId holding each AssignTo
        /// entry's Id is appended in list order. An empty AssignTo leaves an empty Note element.
        /// Returns true also when the file could not be loaded, since nothing is attempted then.
        /// </summary>
        public bool AssignUserNotes(NoteObject note)
        {
            try
            {
                XmlDocument xdoc = common.LoadXMLFile(CommonDataFunctions.NotesAssignedUserFile);
                if (xdoc != null)
                {
                    XmlElement root = xdoc.DocumentElement;
                    root = (XmlElement)root.SelectSingleNode("/DataRoot/Note[@Id='" + note.NoteID + "']");
                    if (root != null)
                    {
                        XmlNodeList listEvent = root.SelectNodes("/DataRoot/Note[@Id='" + note.NoteID + "']/UserId");
                        for (int i = 0; i < listEvent.Count; i++)
                            root.RemoveChild(listEvent[i]);
                    }

                    else
                    {
                        root = xdoc.DocumentElement;
                        XmlElement elemEvent = xdoc.CreateElement("Note");
                        elemEvent.SetAttribute("Id", note.NoteID.ToString());
                        xdoc.DocumentElement.AppendChild(elemEvent);
                        root = (XmlElement)root.SelectSingleNode("/DataRoot/Note[@Id='" + note.NoteID + "']");
                    }

                    // A null AssignTo throws here, and the method logs the exception and returns
                    // false without saving.
                    for (int i = 0; i < note.AssignTo.Count; i++)
                    {
                        XmlElement elem = xdoc.CreateElement("UserId");
                        elem.InnerText = note.AssignTo[i].Id.ToString();
                        root.AppendChild(elem);
                    }
                    xdoc.Save(CommonDataFunctions.NotesAssignedUserFile);

                }
                return true;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }

        /// <summary>
        /// Reads the Email children of the note's element in the email file into EmailObjects.
        /// Returns null, not an empty list, when the file, the note or every Email child is absent,
        /// and also after logging an exception.
        /// </summary>
        public List<EmailObject> GetEmailAddresses(int NoteId)
        {
            try
            {
                XmlDocument xdoc = common.LoadXMLFile(CommonDataFunctions.NotesEmailFile);
                if (xdoc != null)
                {
                    XmlElement root = xdoc.DocumentElement;
                    root = (XmlElement)root.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    List<EmailObject> LstEmail = new List<EmailObject>();
                    if (root != null)
                    {
                        XmlNodeList nList = root.GetElementsByTagName("Email");
                        if (nList.Count > 0)
                        {
                            for (int i = 0; i < nList.Count; i++)
                            {
                                EmailObject obj = new EmailObject();
                                obj.Content = nList.Item(i).InnerText;
                                obj.IsSelected = false;
                                // Only the first attribute is read, whatever its name.
                                // IsChecked=False gives unselected, IsChecked=True or any other
                                // text gives selected, and an Email with no attribute stays
                                // unselected. SaveEmailaddress writes exactly this IsChecked
                                // attribute.
                                if (nList.Item(i).Attributes.Count > 0)
                                    if (nList.Item(i).Attributes[0].Value.ToLower() != "false")
                                        obj.IsSelected = true;
                                LstEmail.Add(obj);
                            }

                            return LstEmail;
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return null;
            }
        }

        /// <summary>
        /// Removes one email from a note in the email file and returns whether anything was
        /// removed. When the note has a single Email and it matches, the whole Note element is
        /// removed so that no empty note stays behind. Otherwise the first matching Email is
        /// removed. The file is saved even when nothing matched.
        /// </summary>
        public bool DeleteEmailAddress(string strEmailAddress, int NoteId)
        {
            try
            {
                XmlDocument xdoc = common.LoadXMLFile(CommonDataFunctions.NotesEmailFile);
                // A null document from LoadXMLFile throws on DocumentElement, which ends in the
                // catch and returns false.
                XmlElement root = xdoc.DocumentElement;
                bool boolDeleted = false;
                XmlElement elem = (XmlElement)root.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                if (elem != null)
                {
                    XmlNodeList elements = elem.GetElementsByTagName("Email");
                    if (elements.Count > 0)
                    {
                        // Matching uses string.CompareTo, a culture-aware comparison that is
                        // case-sensitive, so addresses that differ only in letter case do not
                        // match.
                        if (elements.Count == 1 && strEmailAddress.CompareTo(elements.Item(0).InnerText) == 0)
                        {
                            root.RemoveChild(elem);
                            boolDeleted = true;
                        }

                        else
                        {
                            for (int i = 0; i < elements.Count; i++)
                            {
                                XmlElement ele = (XmlElement)elements.Item(i);
                                string temp = ele.InnerText;
                                if (strEmailAddress.CompareTo(temp) == 0)
                                {
                                    elem.RemoveChild(ele);
                                    boolDeleted = true;
                                    break;
                                }
                            }
                        }

                        xdoc.Save(CommonDataFunctions.NotesEmailFile);
                        return boolDeleted;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }

        /// <summary>
        /// Replaces a note's whole email list. Any existing Note element is removed, and when
        /// LstEmail has entries a new one is built with one Email per entry, each carrying an
        /// IsChecked attribute. A null or empty list therefore deletes the note's emails entirely.
        /// Once the file is loaded it is always saved; false comes only from a load failure or an
        /// exception.
        /// </summary>
        public bool SaveEmailaddress(List<EmailObject> LstEmail, int NoteId)
        {
            try
            {
                XmlDocument xdoc = common.LoadXMLFile(CommonDataFunctions.NotesEmailFile);
                bool boolsuccess = true;
                if (xdoc != null)
                {
                    XmlElement rootemail = xdoc.DocumentElement;
                    XmlElement root = (XmlElement)rootemail.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (root != null)
                    {
                        XmlNodeList elements = root.GetElementsByTagName("Email");
                        for (int i = 0; i < elements.Count; i++)
                            root.RemoveChild(elements[i]);
                        // The old Note element is removed before the new one is built, so the
                        // rebuilt list never mixes old and new entries.
                        rootemail.RemoveChild(root);
                    }
                    if (LstEmail != null)
                    {

                        if (LstEmail.Count > 0)
                        {
                            root = xdoc.DocumentElement;
                            XmlElement elemNote = xdoc.CreateElement("Note");
                            elemNote.SetAttribute("Id", NoteId.ToString());
                            xdoc.DocumentElement.AppendChild(elemNote);
                            root = (XmlElement)root.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                            for (int i = 0; i < LstEmail.Count; i++)
                            {
                                XmlElement elem = xdoc.CreateElement("Email");
                                // A null Content throws on ToString, and the method returns false
                                // before anything is saved.
                                elem.InnerText = LstEmail[i].Content.ToString();
                                elem.SetAttribute("IsChecked", LstEmail[i].IsSelected.ToString());
                                root.AppendChild(elem);
                            }
                        }
                    }
                    xdoc.Save(CommonDataFunctions.NotesEmailFile);
                    boolsuccess = true;
                }
                else
                    boolsuccess = false;
                return boolsuccess;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return false;
            }
        }

        /// <summary>
        /// Counts non-trashed notes, selected by the same exact IsTrashed text match as
        /// GetNotesForMediumSmallView, whose creation time is at most 24 hours before now. A note
        /// created 23.5 hours ago counts and one created 25 hours ago does not. A creation time in
        /// the future gives a negative difference and is counted. Returns 0 after logging any
        /// exception, such as one from an unparsable date.
        /// </summary>
        public int GetNotesCountForLastDay()
        {
            try
            {
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                int NotesCount = 0;
                if (xdocNote != null)
                {
                    XmlElement element = xdocNote.DocumentElement;
                    XmlNodeList lstNode = element.SelectNodes("/DataRoot/Note[IsTrashed=\"False\"]");
                    if (lstNode != null)
                    {
                        if (lstNode.Count > 0)
                        {
                            for (int i = 0; i < lstNode.Count; i++)
                            {
                                XmlElement Nodeelement = (XmlElement)lstNode.Item(i);
                                DateTime creationDate = common.ConvertStringToDate(Nodeelement.GetAttribute("NoteCreationDate"));
                                TimeSpan diff = DateTime.Now.Subtract(creationDate);
                                if (diff.TotalHours <= 24)
                                    NotesCount++;
                            }
                        }
                    }
                }
                return NotesCount;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return 0;
            }
        }

        /// <summary>
        /// Copies an image into the stationery folder under its own file name. Only the listed
        /// extensions are accepted, compared in lower case, so PHOTO.JPG is allowed. Returns
        /// PathNotFound for an absent source file and ImageNotSupported for any other extension.
        /// Copy errors are rethrown to the caller.
        /// </summary>
        public NoteClass.AddStationaryImageOutput AddNewStationary(string ImagePath, bool boolOverwrite)
        {
            try
            {
                if (File.Exists(ImagePath))
                {
                    string strDestPath = CommonDataFunctions.StationaryImagesPath + "\\" + ImagePath.Substring(ImagePath.LastIndexOf("\\") + 1);
                    string strExtention = Path.GetExtension(ImagePath).ToLower();
                    if (strExtention == ".jpg" || strExtention == ".png" || strExtention == ".gif" || strExtention == ".bmp" || strExtention == ".jpeg" || strExtention == ".tif" || strExtention == ".tiff")
                    {
                        // With boolOverwrite set, an existing file with the same name is replaced
                        // and Success is returned.
                        if (boolOverwrite)
                        {
                            File.Copy(ImagePath, strDestPath, boolOverwrite);
                            return NoteClass.AddStationaryImageOutput.Success;
                        }
                        else
                        {
                            if (File.Exists(strDestPath))
                            {
                                // On a name clash, the copy gets an underscore and the 12-hour
                                // hhmmss time added before the extension, and Overwrite is
                                // returned. For example, sky.png at 3:04:05 PM becomes
                                // sky_030405.png. A second clash within the same second throws,
                                // because File.Copy without overwrite refuses an existing target.
                                File.Copy(ImagePath, CommonDataFunctions.StationaryImagesPath + "\\" + Path.GetFileNameWithoutExtension(strDestPath) + "_" + DateTime.Now.ToString("hhmmss") + Path.GetExtension(strDestPath).ToString());
                                return NoteClass.AddStationaryImageOutput.Overwrite;
                            }
                            else
                            {

                                File.Copy(ImagePath, strDestPath);
                                return NoteClass.AddStationaryImageOutput.Success;
                            }
                        }
                    }
                    else
                        return NoteClass.AddStationaryImageOutput.ImageNotSupported;
                }
                else
                    return NoteClass.AddStationaryImageOutput.PathNotFound;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Resets every note whose NoteBackgroundColor text equals strBackground to
        /// CommonDataFunctions.DefaultStationary. It returns each changed note's Id paired with its
        /// trash flag. The file is saved and the shared cache refreshed even when nothing matched.
        /// On an exception the list gathered so far is returned, and the changes made in memory are
        /// not saved.
        /// </summary>
        public List<NotesGenericType<int, bool>> UpdateStationary(string strBackground)
        {
            List<NotesGenericType<int, bool>> lst = new List<NotesGenericType<int, bool>>();
            try
            {
                XmlDocument xdocNotes = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNotes != null)
                {
                    XmlElement root = xdocNotes.DocumentElement;
                    // The value is quoted with ToXPathLiteral, so a background text containing
                    // quotes still forms a valid XPath expression.
                    XmlNodeList nodeList = root.SelectNodes("/DataRoot/Note[NoteBackgroundColor=" + ToXPathLiteral(strBackground) + "]");
                    if (nodeList != null)
                    {
                        if (nodeList.Count > 0)
                        {
                            for (int i = 0; i < nodeList.Count; i++)
                            {
                                XmlElement elementNote = (XmlElement)nodeList.Item(i);
                                XmlElementEx element = new XmlElementEx(elementNote);
                                NotesGenericType<int, bool> obj = new NotesGenericType<int, bool>();
                                obj.Id = Convert.ToInt32(elementNote.GetAttribute("Id"));
                                // Each matched note needs an IsTrashed child holding True or False
                                // text. Otherwise the child lookup or Convert.ToBoolean throws and
                                // the loop stops at that note.
                                obj.Value = Convert.ToBoolean(element.GetFirstElementByTagName("IsTrashed").InnerText.ToString());
                                lst.Add(obj);
                                element.GetFirstElementByTagName("NoteBackgroundColor").InnerXml = CommonDataFunctions.DefaultStationary;
                            }
                        }
                        xdocNotes.Save(CommonDataFunctions.NotesFile);
                        xmlNotesDocument = xdocNotes;

                    }
                }
                return lst;
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
                return lst;
            }
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character, so the quote style is chosen from
        /// the content. Null gives '', text without an apostrophe is wrapped in apostrophes, and
        /// text with an apostrophe but no double quote is wrapped in double quotes. Text with both
        /// is split with concat, so a'b"c becomes concat('a',"'",'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value == null)
                return "''";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Replaces the stored stroke image of one note with the text form of Image from
        /// ImageToString, then saves and refreshes the shared cache. An unknown Id changes nothing.
        /// This overload never creates a NoteStrokeImage child, so the note must already have one,
        /// and failures are only logged.
        /// </summary>
        public void UpdateStationary(int Id, ImageSource Image)
        {
            try
            {
                XmlDocument xdocNotes = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNotes != null)
                {
                    XmlElement root = xdocNotes.DocumentElement;
                    XmlNode node = (XmlElement)root.SelectSingleNode("/DataRoot/Note[@Id='" + Id + "']");
                    if (node != null)
                    {
                        XmlElement elementNote = (XmlElement)node;
                        XmlElementEx elem = new XmlElementEx(elementNote);
                        elem.GetFirstElementByTagName("NoteStrokeImage").InnerXml = CommonDataFunctions.ImageToString(Image);
                        xdocNotes.Save(CommonDataFunctions.NotesFile);
                        xmlNotesDocument = xdocNotes;

                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
            }
        }

        /// <summary>
        /// Deletes the given stationery image file and returns true, or returns false when no file
        /// exists at that path. Delete errors are rethrown to the caller. Notes that still use the
        /// image are not changed here; UpdateStationary with a string resets their background.
        /// </summary>
        public bool DeleteStationary(string ImagePath)
        {
            try
            {
                if (File.Exists(ImagePath))
                {
                    File.Delete(ImagePath);
                    return true;
                }
                return false;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }



        #region Smartlet

        /// <summary>
        /// Fills the freshly created per-note smartlet file at strXmlPath, upserts the note into
        /// the shared smartlet file, and records the note's smartlet flag in the main notes file.
        /// Notes in the Audio and Video states go through SaveXMLForMediaSmartlet, and all others
        /// through SaveXMLForSmartlet. Returns the stroke image text from
        /// ImageToStringForNoteSmartLet, which SaveNote passes back in as strImageFromStroke.
        /// </summary>
        public string CreateSampleDataFile(string strXmlPath, NoteObject objNote)
        {
            string strImageFromStroke = string.Empty;
            // A failed image conversion is swallowed and leaves this empty, so the files below are
            // still written, just without stroke image text.
            try
            {
                strImageFromStroke = CommonDataFunctions.ImageToStringForNoteSmartLet(objNote.ImageFromStroke, objNote.NoteID.ToString());
            }
            catch
            {
            }

            // When this load gives null, the writers below do nothing, since both check for a null
            // document first.
            XmlDocument xdocNote = common.LoadXMLFile(strXmlPath);

            if (objNote.NoteState == NoteObject.NoteType.Video || objNote.NoteState == NoteObject.NoteType.Audio)
            {
                SaveXMLForMediaSmartlet(xdocNote, objNote, strXmlPath, strImageFromStroke);
            }
            else
            {
                SaveXMLForSmartlet(xdocNote, objNote, strXmlPath, strImageFromStroke);
            }
            string strXmlFilePath = CommonDataFunctions.NotesSmartLetFile;
            XmlDocument xdocSmartLetNote = common.LoadXMLFile(strXmlFilePath);

            // The shared smartlet file gets the same note. SaveXMLForSmartlet appends it when the
            // Id is new and updates it in place otherwise.
            SaveXMLForSmartlet(xdocSmartLetNote, objNote, strXmlFilePath, strImageFromStroke);

            #region Update the local
            // Both writer paths that append a new element set objNote.IsSmartLetExists to true, so
            // after a first export the notes file records True here. This write does not go
            // through SaveNote, so it skips SaveNote's smartlet step.
            XmlDocument xdoc = common.LoadXMLFile(CommonDataFunctions.NotesFile);
            if (xdoc != null && objNote != null)
            {
                XmlElement element = xdoc.DocumentElement;
                element = (XmlElement)element.SelectSingleNode("/DataRoot/Note[@Id='" + Convert.ToInt32(objNote.NoteID) + "']");
                if (element != null)
                {
                    XmlElementEx elem = new XmlElementEx(element);
                    if (common.CheckTagExists("IsSmartLetExists", elem))
                        elem.GetFirstElementByTagName("IsSmartLetExists").InnerXml = objNote.IsSmartLetExists.ToString();
                    else
                    {
                        XmlNode _elem = xdoc.CreateElement("IsSmartLetExists");
                        _elem.InnerXml = objNote.IsSmartLetExists.ToString();
                        element.AppendChild(_elem);
                    }
                }
                // Saved even when no element matches the Id, and the saved document replaces the
                // shared cache.
                xdoc.Save(CommonDataFunctions.NotesFile);
                xmlNotesDocument = xdoc;
            }
            #endregion

            return strImageFromStroke;
        }

        /// <summary>
        /// Upserts a note into a smartlet-format document. If a Note with the Id exists, each field
        /// is overwritten or created by the same rules as SaveNote's update branch, and the
        /// document is saved to CommonDataFunctions.NotesSmartLetFile. Otherwise a complete element
        /// is built from strings and the document is saved to strXmlPath. Does nothing when either
        /// argument is null, and catches no exceptions.
        /// </summary>
        private void SaveXMLForSmartlet(XmlDocument xdocNote, NoteObject objNote, string strXmlPath, string strImageFromStroke)
        {
            if (xdocNote != null && objNote != null)
            {

                XmlElement element = xdocNote.DocumentElement;
                element = (XmlElement)element.SelectSingleNode("/DataRoot/Note[@Id='" + Convert.ToInt32(objNote.NoteID) + "']");
                if (element != null)
                {
                    XmlElementEx elem = new XmlElementEx(element);
                    element.SetAttribute("X", common.ConvertPositionToString(objNote.PositionX));
                    element.SetAttribute("Y", common.ConvertPositionToString(objNote.PositionY));
                    element.SetAttribute("NoteUpdationDate", common.ConvertDateToString(objNote.NoteUpdatedDate));
                    // A null author is replaced on the caller's object by the current user name
                    // passed through ModifyString, so the change is still visible after the call.
                    if (objNote.AuthorName == null)
                        objNote.AuthorName = CommonDataFunctions.ModifyString(Environment.UserName);
                    if (common.CheckTagExists("AuthorName", elem))
                        elem.GetFirstElementByTagName("AuthorName").InnerXml = CommonDataFunctions.ModifyString(objNote.AuthorName);
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("AuthorName");
                        _elem.InnerXml = CommonDataFunctions.ModifyString(objNote.AuthorName);
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteText", elem))
                        elem.GetFirstElementByTagName("NoteText").InnerXml = CommonDataFunctions.ModifyString(objNote.NoteText);
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteText");
                        _elem.InnerXml = CommonDataFunctions.ModifyString(objNote.NoteText);
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteTextColor", elem))
                        elem.GetFirstElementByTagName("NoteTextColor").InnerXml = objNote.NoteTextColor;
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteTextColor");
                        _elem.InnerXml = objNote.NoteTextColor;
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteFont", elem))
                        elem.GetFirstElementByTagName("NoteFont").InnerXml = objNote.NoteFont;
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteFont");
                        _elem.InnerXml = objNote.NoteFont;
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteBackgroundColor", elem))
                        elem.GetFirstElementByTagName("NoteBackgroundColor").InnerXml = objNote.NoteBGColor == null ? string.Empty : Convert.ToString(objNote.NoteBGColor);
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteBackgroundColor");
                        _elem.InnerXml = objNote.NoteBGColor == null ? string.Empty : Convert.ToString(objNote.NoteBGColor);
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteCreatedByUser", elem))
                        elem.GetFirstElementByTagName("NoteCreatedByUser").InnerXml = objNote.NoteCreatedByUser.ToString();
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteCreatedByUser");
                        _elem.InnerXml = objNote.NoteCreatedByUser.ToString();
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteLastEditedBy", elem))
                        elem.GetFirstElementByTagName("NoteLastEditedBy").InnerXml = objNote.NoteLastEditedByUser.ToString();
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteLastEditedBy");
                        _elem.InnerXml = objNote.NoteLastEditedByUser.ToString();
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("IsTrashed", elem))
                        elem.GetFirstElementByTagName("IsTrashed").InnerXml = objNote.IsTrashed.ToString();
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("IsTrashed");
                        _elem.InnerXml = objNote.IsTrashed.ToString();
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteState", elem))
                        elem.GetFirstElementByTagName("NoteState").InnerXml = objNote.NoteState.ToString();
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteState");
                        _elem.InnerXml = objNote.NoteState.ToString();
                        element.AppendChild(_elem);
                    }
                    StrokeCollectionConverter StrokeConvert = new StrokeCollectionConverter();
                    string stringStrokeCollection = StrokeConvert.ConvertToString(objNote.StrokeCollections);
                    if (common.CheckTagExists("StrokeCollection", elem))
                        elem.GetFirstElementByTagName("StrokeCollection").InnerXml = stringStrokeCollection;

                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("StrokeCollection");
                        _elem.InnerXml = stringStrokeCollection;
                        element.AppendChild(_elem);
                    }
                    stringStrokeCollection = StrokeConvert.ConvertToString(objNote.ImageStrokes);
                    if (common.CheckTagExists("ImageStrokes", elem))
                        elem.GetFirstElementByTagName("ImageStrokes").InnerXml = stringStrokeCollection;
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("ImageStrokes");
                        _elem.InnerXml = stringStrokeCollection;
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("AudioInfo", elem))
                        elem.GetFirstElementByTagName("AudioInfo").InnerXml = objNote.VoiceFileName == null ? string.Empty : Convert.ToString(objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf("\\") + 1));
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("AudioInfo");
                        _elem.InnerXml = objNote.VoiceFileName == null ? string.Empty : Convert.ToString(objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf("\\") + 1));
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("AudioDuration", elem))
                    {
                        XmlNode _elem = elem.GetFirstElementByTagName("AudioDuration");
                        TimeSpan t = objNote.AudioDuration;
                        _elem.InnerXml = Convert.ToString(objNote.AudioDuration);
                    }
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("AudioDuration");
                        TimeSpan t = objNote.AudioDuration;
                        _elem.InnerXml = Convert.ToString(objNote.AudioDuration);
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("VideoInfo", elem))
                        elem.GetFirstElementByTagName("VideoInfo").InnerXml = objNote.VideoFileName == null ? string.Empty : Convert.ToString(objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf("\\") + 1));
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("VideoInfo");
                        _elem.InnerXml = objNote.VideoFileName == null ? string.Empty : Convert.ToString(objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf("\\") + 1));
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("VideoDuration", elem))
                    {
                        XmlNode _elem = elem.GetFirstElementByTagName("VideoDuration");
                        TimeSpan t = objNote.VideoDuration;
                        _elem.InnerXml = Convert.ToString(objNote.VideoDuration);
                    }
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("VideoDuration");
                        TimeSpan t = objNote.VideoDuration;
                        _elem.InnerXml = Convert.ToString(objNote.VideoDuration);
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("ImageInfo", elem))
                        elem.GetFirstElementByTagName("ImageInfo").InnerXml = objNote.ImageFileName == null ? string.Empty : Convert.ToString(objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf("\\") + 1));
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("ImageInfo");
                        _elem.InnerXml = objNote.ImageFileName == null ? string.Empty : Convert.ToString(objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf("\\") + 1));
                        element.AppendChild(_elem);
                    }

                    // The same 0.63 floor as SaveNote, again applied to the caller's object as
                    // well.
                    if (objNote.ScaleY < 0.63)
                    {
                        objNote.ScaleY = 0.63;
                    }

                    if (objNote.ScaleX < 0.63)
                    {
                        objNote.ScaleX = 0.63;
                    }

                    if (common.CheckTagExists("NoteScaleY", elem))
                        elem.GetFirstElementByTagName("NoteScaleY").InnerXml = objNote.ScaleY.ToString(new CultureInfo("en-US"));
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteScaleY");
                        _elem.InnerXml = objNote.ScaleY.ToString(new CultureInfo("en-US"));
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("NoteScaleX", elem))
                        elem.GetFirstElementByTagName("NoteScaleX").InnerXml = objNote.ScaleX.ToString(new CultureInfo("en-US"));
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteScaleX");
                        _elem.InnerXml = objNote.ScaleX.ToString(new CultureInfo("en-US"));
                        element.AppendChild(_elem);
                    }
                    // This branch encodes the image again with ImageToString; strImageFromStroke
                    // is used only when a new element is built.
                    if (common.CheckTagExists("NoteStrokeImage", elem))
                        elem.GetFirstElementByTagName("NoteStrokeImage").InnerXml = CommonDataFunctions.ImageToString(objNote.ImageFromStroke);
                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("NoteStrokeImage");
                        _elem.InnerXml = CommonDataFunctions.ImageToString(objNote.ImageFromStroke);
                        element.AppendChild(_elem);
                    }
                    if (common.CheckTagExists("IsSmartLetExists", elem))
                        elem.GetFirstElementByTagName("IsSmartLetExists").InnerXml = objNote.IsSmartLetExists.ToString();

                    else
                    {
                        XmlNode _elem = xdocNote.CreateElement("IsSmartLetExists");
                        _elem.InnerXml = objNote.IsSmartLetExists.ToString();
                        element.AppendChild(_elem);
                    }
                    xdocNote.Save(CommonDataFunctions.NotesSmartLetFile);

                }
                else
                {
                    // In this branch file names are kept whole with their folders, rather than cut
                    // after the last backslash. IsSmartLetExists is set to true on the object
                    // before it is written.
                    XmlElement rootelement = xdocNote.DocumentElement;
                    element = xdocNote.CreateElement("Note");
                    XmlAttribute attnoteID = xdocNote.CreateAttribute("Id");
                    attnoteID.Value = objNote.NoteID.ToString();
                    element.SetAttributeNode(attnoteID);
                    XmlAttribute attX = xdocNote.CreateAttribute("X");
                    attX.Value = common.ConvertPositionToString(objNote.PositionX);
                    element.SetAttributeNode(attX);
                    XmlAttribute attY = xdocNote.CreateAttribute("Y");
                    attY.Value = common.ConvertPositionToString(objNote.PositionY);
                    element.SetAttributeNode(attY);
                    element.SetAttribute("NoteCreationDate", common.ConvertDateToString(objNote.NoteCreatedDate));
                    element.SetAttribute("NoteUpdationDate", common.ConvertDateToString(System.DateTime.Now));
                    StrokeCollectionConverter StrokeConvert = new StrokeCollectionConverter();
                    string stringStrokeCollection = StrokeConvert.ConvertToString(objNote.StrokeCollections);
                    string stringImageStrokeCollection = StrokeConvert.ConvertToString(objNote.ImageStrokes);
                    string strVoiceFileName = objNote.VoiceFileName == null ? string.Empty : objNote.VoiceFileName == string.Empty ? string.Empty : objNote.VoiceFileName;
                    string strVideoFileName = objNote.VideoFileName == null ? string.Empty : objNote.VideoFileName == string.Empty ? string.Empty : objNote.VideoFileName;
                    string strImageFileName = objNote.ImageFileName == null ? string.Empty : objNote.ImageFileName == string.Empty ? string.Empty : objNote.ImageFileName;
                    objNote.IsSmartLetExists = true;
                    // The children follow the same order as the element SaveNote builds, except
                    // that NoteStrokeImage comes from strImageFromStroke. Values must be
                    // well-formed markup, or InnerXml throws to the caller.
                    System.Text.StringBuilder builder = new StringBuilder();
                    builder.Append("<NoteScaleY>" + objNote.ScaleY.ToString(new CultureInfo("en-US")) + "</NoteScaleY>");
                    builder.Append("<NoteScaleX>" + objNote.ScaleX.ToString(new CultureInfo("en-US")) + "</NoteScaleX>");
                    builder.Append("<AuthorName>" + CommonDataFunctions.ModifyString(objNote.AuthorName) + "</AuthorName>");
                    builder.Append("<NoteText>" + CommonDataFunctions.ModifyString(objNote.NoteText) + "</NoteText>");
                    builder.Append("<NoteTextColor>" + objNote.NoteTextColor + "</NoteTextColor>");
                    builder.Append("<NoteFont>" + objNote.NoteFont + "</NoteFont>");
                    builder.Append("<NoteBackgroundColor>" + CommonDataFunctions.ModifyString(objNote.NoteBGColor) + "</NoteBackgroundColor>");
                    builder.Append("<NoteCreatedByUser>" + objNote.NoteCreatedByUser.ToString() + "</NoteCreatedByUser>");
                    builder.Append("<NoteLastEditedBy>" + objNote.NoteLastEditedByUser.ToString() + "</NoteLastEditedBy>");
                    builder.Append("<NoteState>" + objNote.NoteState.ToString() + "</NoteState>");
                    builder.Append("<IsTrashed>" + objNote.IsTrashed.ToString() + "</IsTrashed>");
                    builder.Append("<StrokeCollection>" + stringStrokeCollection + "</StrokeCollection>");
                    builder.Append("<ImageStrokes>" + stringImageStrokeCollection + "</ImageStrokes>");
                    builder.Append("<NoteStrokeImage>" + strImageFromStroke + "</NoteStrokeImage>");
                    builder.Append("<AudioDuration>" + objNote.AudioDuration.ToString() + "</AudioDuration>");
                    builder.Append("<VideoDuration>" + objNote.VideoDuration.ToString() + "</VideoDuration>");
                    builder.Append("<AudioInfo>" + strVoiceFileName + "</AudioInfo>");
                    builder.Append("<VideoInfo>" + strVideoFileName + "</VideoInfo>");
                    builder.Append("<ImageInfo>" + strImageFileName + "</ImageInfo>");
                    builder.Append("<IsSmartLetExists>" + objNote.IsSmartLetExists.ToString() + "</IsSmartLetExists>");
                    element.InnerXml = builder.ToString();

                    rootelement.AppendChild(element);
                    xdocNote.Save(strXmlPath);
                }
            }

        }

        /// <summary>
        /// Always appends a new Note element wrapped in a Collection element, without looking for
        /// an existing one, and saves to strXmlPath. The children are those of a new smartlet note
        /// plus three media fields. IsSmartLetExists is set to true on the object, although no
        /// IsSmartLetExists child is written.
        /// </summary>
        private void SaveXMLForMediaSmartlet(XmlDocument xdocNote, NoteObject objNote, string strXmlPath, string strImageFromStroke)
        {
            if (xdocNote != null && objNote != null)
            {
                XmlElement element = xdocNote.DocumentElement;
                XmlNode root = xdocNote.DocumentElement;
                XmlNode node = xdocNote.CreateElement("Collection");
                element = xdocNote.CreateElement("Note");
                XmlAttribute attnoteID = xdocNote.CreateAttribute("Id");
                attnoteID.Value = objNote.NoteID.ToString();
                element.SetAttributeNode(attnoteID);
                XmlAttribute attX = xdocNote.CreateAttribute("X");
                attX.Value = common.ConvertPositionToString(objNote.PositionX);
                element.SetAttributeNode(attX);
                XmlAttribute attY = xdocNote.CreateAttribute("Y");
                attY.Value = common.ConvertPositionToString(objNote.PositionY);
                element.SetAttributeNode(attY);
                element.SetAttribute("NoteCreationDate", common.ConvertDateToString(objNote.NoteCreatedDate));
                element.SetAttribute("NoteUpdationDate", common.ConvertDateToString(System.DateTime.Now));
                StrokeCollectionConverter StrokeConvert = new StrokeCollectionConverter();
                string stringStrokeCollection = StrokeConvert.ConvertToString(objNote.StrokeCollections);
                string stringImageStrokeCollection = StrokeConvert.ConvertToString(objNote.ImageStrokes);
                string strVoiceFileName = objNote.VoiceFileName == null ? string.Empty : objNote.VoiceFileName == string.Empty ? string.Empty : objNote.VoiceFileName;
                string strVideoFileName = objNote.VideoFileName == null ? string.Empty : objNote.VideoFileName == string.Empty ? string.Empty : objNote.VideoFileName;
                string strImageFileName = objNote.ImageFileName == null ? string.Empty : objNote.ImageFileName == string.Empty ? string.Empty : objNote.ImageFileName;
                objNote.IsSmartLetExists = true;
                System.Text.StringBuilder builder = new StringBuilder();
                builder.Append("<NoteScaleY>" + objNote.ScaleY.ToString(new CultureInfo("en-US")) + "</NoteScaleY>");
                builder.Append("<NoteScaleX>" + objNote.ScaleX.ToString(new CultureInfo("en-US")) + "</NoteScaleX>");
                builder.Append("<AuthorName>" + CommonDataFunctions.ModifyString(objNote.AuthorName) + "</AuthorName>");
                builder.Append("<NoteText>" + CommonDataFunctions.ModifyString(objNote.NoteText) + "</NoteText>");
                builder.Append("<NoteTextColor>" + objNote.NoteTextColor + "</NoteTextColor>");
                builder.Append("<NoteFont>" + objNote.NoteFont + "</NoteFont>");
                builder.Append("<NoteBackgroundColor>" + CommonDataFunctions.ModifyString(objNote.NoteBGColor) + "</NoteBackgroundColor>");
                builder.Append("<NoteCreatedByUser>" + objNote.NoteCreatedByUser.ToString() + "</NoteCreatedByUser>");
                builder.Append("<NoteLastEditedBy>" + objNote.NoteLastEditedByUser.ToString() + "</NoteLastEditedBy>");
                builder.Append("<NoteState>" + objNote.NoteState.ToString() + "</NoteState>");
                builder.Append("<IsTrashed>" + objNote.IsTrashed.ToString() + "</IsTrashed>");
                builder.Append("<StrokeCollection>" + stringStrokeCollection + "</StrokeCollection>");
                builder.Append("<ImageStrokes>" + stringImageStrokeCollection + "</ImageStrokes>");
                builder.Append("<NoteStrokeImage>" + strImageFromStroke + "</NoteStrokeImage>");
                builder.Append("<AudioDuration>" + objNote.AudioDuration.ToString() + "</AudioDuration>");
                builder.Append("<VideoDuration>" + objNote.VideoDuration.ToString() + "</VideoDuration>");
                builder.Append("<AudioInfo>" + strVoiceFileName + "</AudioInfo>");
                builder.Append("<VideoInfo>" + strVideoFileName + "</VideoInfo>");
                builder.Append("<ImageInfo>" + strImageFileName + "</ImageInfo>");
                // Enum and bool values are written as their ToString text, giving Collapsed, False
                // and Manual.
                builder.Append("<StopVisibilty>" + Visibility.Collapsed + "</StopVisibilty>");
                builder.Append("<IsChecked>" + false + "</IsChecked>");
                builder.Append("<LoadedBehavior>" + System.Windows.Controls.MediaState.Manual + "</LoadedBehavior>");
                element.InnerXml = builder.ToString();

                node.AppendChild(element);
                try
                {
                    // The Collection goes under the document's second child node, which is the
                    // root element when the file starts with an XML declaration. If there is no
                    // second child or it cannot take children, the exception is dropped and the
                    // file is saved without the note.
                    xdocNote.ChildNodes.Item(1).AppendChild(node);
                }

                catch
                {
                }

                xdocNote.Save(strXmlPath);

            }
        }

        /// <summary>
        /// Sets IsSmartLetExists to False for one note in the notes file, creating the tag if
        /// absent, and refreshes the shared cache. Always returns true, so an unknown Id, an
        /// unloadable file or a logged exception all give the same result as success.
        /// </summary>
        internal bool ChangeNoteByID(int NoteID)
        {
            try
            {
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNote != null)
                {
                    XmlElement element = xdocNote.DocumentElement;
                    element = (XmlElement)element.SelectSingleNode("/DataRoot/Note[@Id='" + NoteID + "']");
                    if (element != null)
                    {
                        XmlElementEx elem = new XmlElementEx(element);
                        if (common.CheckTagExists("IsSmartLetExists", elem))
                            elem.GetFirstElementByTagName("IsSmartLetExists").InnerXml = "False";
                        else
                        {
                            XmlNode _elem = xdocNote.CreateElement("IsSmartLetExists");
                            _elem.InnerXml = "False";
                            element.AppendChild(_elem);
                        }
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        xmlNotesDocument = xdocNote;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionLogger.AppendToLog(exc);
            }
            return true;
        }

        #endregion



        #endregion
    }
}
