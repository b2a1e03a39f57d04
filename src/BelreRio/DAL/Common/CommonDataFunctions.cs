/*
 * Static helpers and one shared instance serve the notes, lists and calendar data layer. They
 * provide path constants built from the system's special folders, image conversion to Base64 or to
 * files, resource-based elapsed-time text, TripleDES and DPAPI string encryption, compact
 * date-string conversions, XML loading and XPath queries, and per-provider calendar dates.
 * Instance members are reached through Instance, the single object created during static
 * initialization, whose constructor sets ApplicationAssemblyVersion. That version feeds
 * GetDefaultXMLData and the AppVersion attribute that LoadXMLFile stamps into each document it
 * loads. GetXMLNodeList, GetFamilyID and the calendar date methods all read through LoadXMLFile,
 * which returns null rather than throwing when folders or files are missing or loading fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Resources;
using System.Globalization;
using BelreRio.Objects;
using BelreRio.CommonControls;
using LorvoVan.Common;
using System.Security.Cryptography;
using System.Drawing;

using System.Diagnostics;
using System.Threading;
using Google.GData.Calendar;
namespace BelreRio.DAL.Common
{
    /// <summary>
    /// Class contains common data conversion and IO methods.
    /// </summary>
    public class CommonDataFunctions
    {
        #region Properties
        /// <summary>
        /// Working path shared by ImageToStringForNoteSmartLet and DeleteSmartLetImage.
        /// DeleteSmartLetImage writes the chosen path here and both methods return it, so it holds
        /// the path from the most recent call.
        /// </summary>
        static string strPath = string.Empty;

        /// <summary>
        /// Fourteen-digit layout used by ConvertDateToString. ConvertStringToDate and
        /// ConvertDefaultStringToDate expect exactly this shape and insert a T after the eighth
        /// character to split the date from the time.
        /// </summary>
        private static string _strDateFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Static initializers run in text order, so this default is set first and the singleton's
        /// constructor, run by the next initializer, then overwrites it. If this line moved below
        /// that field, the loaded version would be reset to 0.0.
        /// </summary>
        public static Version ApplicationAssemblyVersion = new Version();

        /// <summary>
        /// The only object the private constructor ever builds; instance methods such as
        /// LoadXMLFile are called through Instance.
        /// </summary>
        private static CommonDataFunctions commonDataFunctions = new CommonDataFunctions();

        private string _strIcsFile = string.Empty;
        private CalendarService _calservToken = null;
        private List<EventTypeObject> _eventTypeObjectList = new List<EventTypeObject>();
        private bool _boolOverwriteEvent = false;

        /// <summary>
        /// Text of the application calendar's .ics file in Windows Calendar.
        /// </summary>
        public string strIcsFile { get { return _strIcsFile; } set { _strIcsFile = value; } }

        /// <summary>
        /// Google calendar service the application signs in to.
        /// </summary>
        public CalendarService calservToken
        {
            get
            {
                // Created on the first read and reused afterwards, with strAppName passed as the
                // application name the service reports.
                if (_calservToken == null)
                {
                    _calservToken = new CalendarService(strAppName);
                }
                return _calservToken;
            }
        }

        public List<EventTypeObject> EventTypeObjectList { get { return _eventTypeObjectList; } set { _eventTypeObjectList = value; } }

        public bool boolOverwriteEvent { get { return _boolOverwriteEvent; } set { _boolOverwriteEvent = value; } }

        /// <summary>
        /// A singleton instance of this class.
        /// </summary>
        public static CommonDataFunctions Instance
        {
            get
            {
                return commonDataFunctions;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Private constructore. We kept it private so that outsiders cannot create a new CommonDataFunctions object.
        /// </summary>
        private CommonDataFunctions()
        {
            try
            {
                // ReflectionOnlyLoad resolves the assembly by name without running its code. The
                // version it reports is what GetDefaultXMLData writes and what LoadXMLFile stamps
                // into data files.
                ApplicationAssemblyVersion = Assembly.ReflectionOnlyLoad("BelreRioNotes").GetName().Version;
            }
            catch (Exception ex)
            {
                // If the assembly can't be found or loaded, a fixed fallback version takes its
                // place so the XML helpers still have a value, and the error is logged.
                ApplicationAssemblyVersion = new Version("2.7.0.1");
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion

        #region All File Path and Name
        public static string CalendarPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Velvito-Calmelix\\TouchSmart\\Calendar\\BelreRioCalendar.exe";
        public static string strSmartLetLaunchNotesPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Velvito-Calmelix\\TouchSmart\\SmartCenter\\Messages\\f572aad0-8de8-4d2a-8947-5911ea8a8d65";
        public static string strSmartLetPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Velvito-Calmelix\\TouchSmart\\SmartCenter\\SmartLets";
        /// <summary>
        /// Derived paths concatenate fields declared above them, so declaration order matters. A
        /// static field read before its own initializer runs is still null, and the concatenation
        /// would silently drop that prefix.
        /// </summary>
        public static string strSmartLetNotesPath = strSmartLetPath + "\\Notes";
        public static string strSmartLetImagePath = strSmartLetPath + "\\Notes\\Images";
        /// <summary>
        /// Shared data root under the all-users application data folder. LoadXMLFile reads nothing
        /// unless this folder and strXMLPath both exist.
        /// </summary>
        public static string strAppTouchSmartDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TouchSmartData";
        public static string strAppDataPath = strAppTouchSmartDataPath + "\\Data";

        public static string strThemeDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Velvito-Calmelix\\TouchSmart\\SmartCenter 2.0\\Themes";
        /// <summary>
        /// Built from the LocalAppData environment variable instead of GetFolderPath. If the
        /// variable is unset, the call returns null, which concatenates as empty and leaves a path
        /// without a drive root.
        /// </summary>
        public static string strBelreRioXmlPath = Environment.GetEnvironmentVariable("LocalAppData") + "\\Velvito-Calmelix\\TouchSmart\\SmartCenter2.0\\Messages";

        public static string strBelreRioNavigationXmlPath = Environment.GetEnvironmentVariable("LocalAppData") + "\\Velvito-Calmelix\\TouchSmart\\SmartCenter 2.0\\Requests";

        /// <summary>
        /// Folder for most data files below; each file-name constant joins onto it with a
        /// backslash.
        /// </summary>
        public static string strXMLPath = strAppDataPath + "\\XML";
        public static string XPSPath = strXMLPath + "\\XPS";
        public static string CrumpleImagePath = "Crumple\\paper_crumple.png";
        /// <summary>
        /// User data sits under the per-user local application data folder, not the shared root.
        /// LoadXMLFile still checks the shared folders before it will read UsersFile.
        /// </summary>
        public static string UsersFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TouchSmartData\\Data";
        public static string UsersFileXmlPath = UsersFilePath + "\\XML";
        public static string VideosPath = strAppDataPath + "\\Videos";
        public static string AudioPath = strAppDataPath + "\\Voices";
        public static string ImagesPath = strAppDataPath + "\\Images";
        public static string StationaryImagesPath = ImagesPath + "\\Stationary";

        public static string NotesFile = strXMLPath + "\\Notes.xml";
        public static string NotesSmartLetFile = strXMLPath + "\\NotesSmartLet.xml";
        public static string UsersFile = UsersFileXmlPath + "\\Users.xml";
        public static string EventsFile = strXMLPath + "\\Events.xml";
        /// <summary>
        /// Ends in a backslash so that tempReminderFile can be appended directly to form the
        /// reminder file's full path.
        /// </summary>
        public static string tempReminderFileFolder = strXMLPath + "\\";
        public static string tempReminderFile = "ReminderEvents.xml";
        public static string ListFile = strXMLPath + "\\ToDoLists.xml";
        public static string ListSmartLetFile = strXMLPath + "\\ToDoListsSmartLet.xml";
        public static string NotesEmailFile = strXMLPath + "\\NotesEmail.xml";
        public static string UsersEmailFile = strXMLPath + "\\UsersEmail.xml";
        public static string ListsEmailFile = strXMLPath + "\\ListsEmail.xml";
        public static string ListItemFile = strXMLPath + "\\ToDoItems.xml";
        public static string NotesAssignedUserFile = strXMLPath + "\\NotesAssignedUsers.xml";
        public static string ListAssignedUserFile = strXMLPath + "\\ListAssignedUsers.xml";
        public static string EventsAssignedUserFile = strXMLPath + "\\EventAssignedUsers.xml";
        public static string CalendarsFile = strXMLPath + "\\Calendars.xml";
        public static string EventTypeFile = strXMLPath + "\\EventTypes.xml";
        public static string ProviderSettingsFile = strXMLPath + "\\ProviderSettings.xml";
        public static string DeletedEventsFile = strXMLPath + "\\DeletedEvents.xml";

        public static string RecentCacheFile = strXMLPath + "\\RecentCache.xml";
        public static string EventsEmailFile = strXMLPath + "\\EventsEmail.xml";
        /// <summary>
        /// Resolved against the application's base directory rather than the data folders, so the
        /// file is read from beside the executable.
        /// </summary>
        public static string TimeZoneFile = AppDomain.CurrentDomain.BaseDirectory + "res\\TimeZones.xml";
        public static string strWCalFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Microsoft\\Windows Calendar";

        public static bool IsTouchScrollerScrolling = false;
        public static bool HasScrolled = false;
        public static int familyID = 1001;
        public static string DefaultStationary = "post-it_white.jpg";
        public static string strAppName = "VelvitoCalmelixCo-IxviNia-Version2.0";
        public static int intMinEventTypeId = 0;

        public static string strGCalGetCalFeedUri = "https://www.google.com/calendar/feeds/default/owncalendars/full";
        public static string strBatchFeedUri = "https://www.google.com/calendar/feeds/default/private/full/batch";
        public static string strAppCalId = string.Empty;
        public static string strAppCalUri = string.Empty;
        public static string strDeletedEventStatus = "http://schemas.google.com/g/2005#event.canceled";


        #endregion

        #region Image Conversion
        /// <summary>
        /// Converts an Image object to the corresponding string representation. This method used by serialization
        /// </summary>
        /// <param name="Image">The Image object to be serialised as a string.</param>
        /// <returns>
        /// A string representation of the Image object. Returns an empty string if this method is not able to convert the object.
        /// </returns>
        public static string ImageToString(ImageSource ImageSource)
        {
            // Only a RenderTargetBitmap is encoded. Any other source type, and null (for which the
            // is test fails), yields an empty string.
            if (ImageSource is RenderTargetBitmap)
            {
                RenderTargetBitmap objImageTo = (RenderTargetBitmap)ImageSource;

                // The frame is JPEG-encoded into memory and the bytes are returned as Base64,
                // which StringToImage can turn back into a bitmap.
                BitmapEncoder objBitEncoder = new JpegBitmapEncoder();
                if (ImageSource != null)
                {
                    objBitEncoder.Frames.Add(BitmapFrame.Create(objImageTo));
                    MemoryStream objMemoryStream = new MemoryStream();
                    objBitEncoder.Save(objMemoryStream);
                    byte[] Data = objMemoryStream.GetBuffer();
                    objMemoryStream.Close();
                    return Convert.ToBase64String(Data);
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }


        

        /// <summary>
        /// Saves an Image object as an image file in the smartlet images folder.
        /// </summary>
        /// <param name="Image">The Image object to be saved.</param>
        /// <returns>
        /// The path of the image file.
        /// </returns>
        public static string ImageToStringForNoteSmartLet(ImageSource ImageSource, string ID)
        {
            // Writes the image as Image_ID.jpg in the smart-let images folder, creating the folder
            // first, and returns the path chosen. Any exception is swallowed, and the path chosen
            // so far is returned.
            try
            {
                if (!Directory.Exists(strSmartLetImagePath))
                {
                    Directory.CreateDirectory(strSmartLetImagePath);
                }

                strPath = strSmartLetImagePath + "\\Image_" + ID + ".jpg";

                // This shared flag is raised before the old file is deleted and the new one
                // written, and is lowered only after both steps finish.
                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;

                int iCount = 1;
                // DeleteSmartLetImage removes the previous image for this ID. If that file can't
                // be deleted, it moves to a numbered name, so strPath may no longer be
                // Image_ID.jpg afterwards.
                strPath = DeleteSmartLetImage(strPath, iCount, ID);

                // A RenderTargetBitmap goes through a JPEG encoder and a BitmapImage through a BMP
                // encoder. Any other source type writes no file, but the path is still returned.
                if (ImageSource is RenderTargetBitmap)
                {
                    RenderTargetBitmap objImageTo = (RenderTargetBitmap)ImageSource;

                    if (ImageSource != null)
                    {
                        //Create file
                        BitmapEncoder objBitEncoder = new JpegBitmapEncoder();
                        objBitEncoder.Frames.Add(BitmapFrame.Create(objImageTo));
                        using (Stream stream = File.Create(strPath))
                        {
                            objBitEncoder.Save(stream);
                        }
                    }
                }
                else if (ImageSource is BitmapImage)
                {
                    if (ImageSource != null)
                    {
                        using (FileStream stream = new FileStream(strPath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            BitmapEncoder objBitEncoder = new BmpBitmapEncoder();
                            objBitEncoder.Frames.Add(BitmapFrame.Create(ImageSource as BitmapSource));
                            objBitEncoder.Save(stream);
                        }
                    }
                }


                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
            }
            catch
            {
            }
            return strPath;
        }

        /// <summary>
        /// Deletes the image file; if it cannot be deleted, another file name is used.
        /// </summary>
        /// <param name="strPath1"></param>
        /// <param name="Count"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static string DeleteSmartLetImage(string strPath1, int Count, string ID)
        {
            // The requested path is stored first, so the same path comes back when deletion
            // succeeds or no file exists there.
            strPath = strPath1;
        
            try
            {
                if (File.Exists(strPath1))
                {
                    File.Delete(strPath1);                  
                }
            }
            catch
            {
                // When deletion throws, for example because the file is locked, the next candidate
                // is Image<Count>_ID.jpg and the method recurses with Count plus one. A locked
                // Image_7.jpg leads to Image1_7.jpg, then Image2_7.jpg, and so on until one
                // deletes or is absent; the innermost result flows back through strPath.
                strPath1 = strSmartLetImagePath + "\\Image" + Count + "_" + ID + ".jpg";
                Count = Count + 1;
                strPath = DeleteSmartLetImage(strPath1, Count, ID);
            }

            return strPath;
        }

        /// <summary>
        /// Converts string back to an image object. Use this method to de-serialize an image.
        /// </summary>
        /// <param name="imageString">The string reptresentation of the image object.</param>
        /// <returns>Deserialized image object.</returns>
        public static ImageSource StringToImage(string imageString)
        {
            // Reverses ImageToString. Input that is not valid Base64 throws FormatException, and
            // nothing here catches it.
            byte[] Data = Convert.FromBase64String(imageString);
            MemoryStream stream = new MemoryStream(Data);
            BitmapImage bImage = new BitmapImage();
            bImage.BeginInit();
            // OnLoad decodes the whole image during EndInit, so afterwards the bitmap no longer
            // depends on the memory stream.
            bImage.CacheOption = BitmapCacheOption.OnLoad;
            bImage.StreamSource = stream;
            bImage.EndInit();
            return bImage;
        }
        #endregion

        #region Random Generator
        /// <summary>
        /// Generates two random numbers. To be used as co ordinates.
        /// </summary>
        /// <param name="x">output double</param>
        /// <param name="y">output double</param>
        public static void GetRandomPosition(out double x, out double y)
        {
            // The upper bound of Next is exclusive, so x is a whole number from 0 to 949 and y
            // from 0 to 399, returned as doubles.
            Random objRandom = new Random();
            x = objRandom.Next(0, 950);
            y = objRandom.Next(0, 400);
        }
        #endregion

        #region Themes
        public static ImageSource GetImageSource(string relPath)
        {
            BitmapImage bitmapImage = null;
            try
            {
                // relPath is resolved inside the stationery images folder. OnLoad is required
                // because the stream is disposed when the using block ends, before the bitmap is
                // ever drawn.
                using (Stream stream = new FileStream(CommonDataFunctions.StationaryImagesPath + @"\" + relPath, FileMode.Open))
                {
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                }

                if (bitmapImage == null)
                    bitmapImage = new BitmapImage(new Uri(@"pack://application:,,,/Images/" + CommonDataFunctions.DefaultStationary));
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, falls back to the default stationery image
                // packed into the application resources.
                bitmapImage = new BitmapImage(new Uri(@"pack://application:,,,/Images/" + CommonDataFunctions.DefaultStationary));
            }

            return bitmapImage;
        }
        #endregion

        #region Notes


        /// <summary>
        /// Returns null for a null path, a missing file or a zero-length file, so callers must
        /// check the result. Otherwise the file is read fully into memory at EndInit and the file
        /// handle is released.
        /// </summary>
        public static ImageSource GetNoteImageSource(string ImagePath)
        {
            BitmapImage objBitmapImage = new BitmapImage();
            try
            {
                if (ImagePath != null)
                {
                    if (File.Exists(ImagePath))
                    {
                        using (Stream objStream = new FileStream(ImagePath, FileMode.Open, FileAccess.Read))
                        {
                            if (objStream.Length != 0)
                            {
                                objBitmapImage = new BitmapImage();
                                objBitmapImage.BeginInit();
                                objBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                objBitmapImage.StreamSource = objStream;
                                objBitmapImage.EndInit();
                            }
                            else
                            {
                                objBitmapImage = null;
                            }
                        }
                    }
                    else
                    {
                        objBitmapImage = null;
                    }
                }
                else
                {
                    objBitmapImage = null;
                }

                return objBitmapImage;
            }
            catch (Exception ex)
            {
                // A decode error is logged and not rethrown.
                ExceptionLogger.AppendToLog(ex);
            }

            return objBitmapImage;
        }

        public static ImageSource GetNoteImageSource(Uri ImagePath)
        {
            // Loads straight from the given Uri, for example a pack resource, with no existence
            // check.
            return new BitmapImage(ImagePath);
        }
        #endregion

        #region Font Size
        /// <summary>
        /// Returns font size for the given font
        /// </summary>
        /// <param name="FontSource"></param>
        /// <returns></returns>
        public static double GetFontSizeFromName(string FontSource)
        {
            double FontSize = 0;
            // The match is exact and case-sensitive. Any other font source, including one that
            // differs only in case, returns 0.
            switch (FontSource)
            {
                case "/Resources/Fonts/#Arial":
                    FontSize = 35;
                    break;
                case "/Resources/Fonts/#Futura-Condensed-Normal":
                    FontSize = 35;
                    break;
                case "/Resources/Fonts/#Segoe Script":
                    FontSize = 30;
                    break;
                case "/Resources/Fonts/#PMingLiU":
                    FontSize = 40;
                    break;
                case "/Resources/Fonts/#Meiryo":
                    FontSize = 30;
                    break;
                case "/Resources/Fonts/#Simsun":
                    FontSize = 40;
                    break;
                case "/Resources/Fonts/#Malgun Gothic":
                    FontSize = 35;
                    break;
            }
            return FontSize;
        }

        public static int GetMaxLengthForTextBox(string FontSource)
        {
            int MaxLength = 0;
            // The name is lower-cased before matching, unlike GetFontSizeFromName. A null
            // FontSource throws, and fonts not listed, such as PMingLiU, get 0.
            switch (FontSource.ToLower())
            {
                case "/resources/fonts/#arial":
                    MaxLength = 54;
                    break;
                case "/resources/fonts/#futura-condensed-normal":
                    MaxLength = 55;
                    break;
                case "/resources/fonts/#segoe script":
                    MaxLength = 45;
                    break;
                default:
                    break;
            }
            return MaxLength;
        }

        public static double GetLineHeightForTextBox(string FontSource)
        {
            double LineHeight = 0;
            // Every branch, default included, yields 60.0, so any non-null font gives the same
            // height; null throws at ToLower.
            switch (FontSource.ToLower())
            {
                case "/resources/fonts/#arial":
                    LineHeight = 60.0;
                    break;
                case "/resources/fonts/#futura-condensed-normal":
                    LineHeight = 60.0;
                    break;
                case "/resources/fonts/#segoe script":
                    LineHeight = 60.0;
                    break;
                case "/resources/fonts/#pmingliu":
                    LineHeight = 60.0;
                    break;
                case "/resources/fonts/#simsun":
                    LineHeight = 60.0;
                    break;
                default:
                    LineHeight = 60.0;
                    break;
            }
            return LineHeight;
        }

        #endregion

        #region To display elapsed time from object creation
        /// <summary>
        /// Show how long ago object is posted on corkboard based on seconds.
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static string GetObjectCreatedDurationOnCorkboard(object Item)
        {
            string Result = string.Empty;
            TimeSpan time = new TimeSpan();
            if (Item is NoteObject)
            {
                NoteObject objNote = (NoteObject)Item;
                time = DateTime.Now.Subtract(objNote.NoteCreatedDate);
            }
            else if (Item is ToDoListObject)
            {
                ToDoListObject objList = (ToDoListObject)Item;
                time = DateTime.Now.Subtract(objList.ListCreatedDate);
            }

            // The largest unit reaching one wins, and the count is truncated. For 90 minutes,
            // TotalDays is 0.0625 and TotalHours 1.5, so the result is 1 with the singular hour
            // resource; 3 hours 59 minutes gives 3 with the plural.
            if (time.TotalDays >= 1)
            {
                // Text comes from Application.Current resources, so this needs a running WPF
                // application that defines these keys; FindResource throws when a key is missing.
                string Day = (int)time.TotalDays == 1 ? (string)Application.Current.FindResource("CDF_Day_ago") : (string)Application.Current.FindResource("CDF_Days_ago");
                Result = new StringBuilder().Append(((int)time.TotalDays).ToString()).Append(" ").Append(Day).ToString();
            }
            else if (time.TotalHours >= 1)
            {
                string Hour = (int)time.TotalHours == 1 ? (string)Application.Current.FindResource("CDF_Hour_ago") : (string)Application.Current.FindResource("CDF_Hours_ago");
                Result = new StringBuilder().Append(((int)time.TotalHours).ToString()).Append(" ").Append(Hour).ToString();
            }
            else if (time.TotalMinutes >= 1)
            {
                string Minute = (int)time.TotalMinutes == 1 ? (string)Application.Current.FindResource("CDF_Min_ago") : (string)Application.Current.FindResource("CDF_Mins_ago");
                Result = new StringBuilder().Append(((int)time.TotalMinutes).ToString()).Append(" ").Append(Minute).ToString();
            }
            else
            {

                // Under one second, the truncated count is 0 rather than 1, so the text is 0 with
                // the plural resource. For 45 seconds the result is 45 with the plural.
                string Sec = (int)time.TotalSeconds == 1 ? (string)Application.Current.FindResource("CDF_Sec_ago") : (string)Application.Current.FindResource("CDF_Secs_ago");
                Result = (int)time.TotalSeconds < 1 ? new StringBuilder().Append("0").Append(" ").Append(Sec).ToString() : new StringBuilder().Append(((int)time.TotalSeconds).ToString()).Append(" ").Append(Sec).ToString();
            }
            return Result;
        }

        /// <summary>
        /// Show how long ago object is posted on corkboard.
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static string GetObjectCreatedDuration(object Item)
        {
            // Chooses the unit the same way as GetObjectCreatedDurationOnCorkboard, but adds a
            // verb prefix that depends on the item and uses the long-form unit resource keys.
            string start = string.Empty;
            string TimeHoursMinutes = string.Empty;
            TimeSpan time = new TimeSpan();
            if (Item is NoteObject)
            {
                NoteObject objNote = (NoteObject)Item;

                // Audio and video notes get the recorded prefix, snaps the taken prefix, and all
                // other notes and lists the written prefix. Each prefix ends with a space.
                if (objNote.NoteState == NoteObject.NoteType.Audio || objNote.NoteState == NoteObject.NoteType.Video)
                    start = new StringBuilder().Append((string)Application.Current.FindResource("CDF_Recorded")).Append(" ").ToString();
                else if (objNote.NoteState == NoteObject.NoteType.Snap)
                {
                    start = new StringBuilder().Append((string)Application.Current.FindResource("CDF_Taken")).Append(" ").ToString();
                }
                else
                    start = new StringBuilder().Append((string)Application.Current.FindResource("CDF_Written")).Append(" ").ToString();


                time = DateTime.Now.Subtract(objNote.NoteCreatedDate);
            }
            else if (Item is ToDoListObject)
            {
                ToDoListObject objList = (ToDoListObject)Item;
                start = new StringBuilder().Append((string)Application.Current.FindResource("CDF_Written")).Append(" ").ToString();
                time = DateTime.Now.Subtract(objList.ListCreatedDate);
            }

            if (time.TotalDays >= 1)
            {
                string Day = (int)time.TotalDays == 1 ? (string)Application.Current.FindResource("CDF_Day_ago") : (string)Application.Current.FindResource("CDF_Days_ago");
                TimeHoursMinutes = new StringBuilder().Append(((int)time.TotalDays).ToString()).Append(" ").Append(Day).ToString();
            }
            else if (time.TotalHours >= 1)
            {
                string Hour = (int)time.TotalHours == 1 ? (string)Application.Current.FindResource("CDF_Hour_ago") : (string)Application.Current.FindResource("CDF_Hours_ago");
                TimeHoursMinutes = new StringBuilder().Append(((int)time.TotalHours).ToString()).Append(" ").Append(Hour).ToString();
            }
            else if (time.TotalMinutes >= 1)
            {
                string Minute = (int)time.TotalMinutes == 1 ? (string)Application.Current.FindResource("CDF_Minute_ago") : (string)Application.Current.FindResource("CDF_Minutes_ago");
                TimeHoursMinutes = new StringBuilder().Append(((int)time.TotalMinutes).ToString()).Append(" ").Append(Minute).ToString();
            }
            else
            {
                string Sec = (int)time.TotalSeconds == 1 ? (string)Application.Current.FindResource("CDF_Second_ago") : (string)Application.Current.FindResource("CDF_Seconds_ago");
                TimeHoursMinutes = (int)time.TotalSeconds < 1 ? new StringBuilder().Append("0").Append(" ").Append(Sec).ToString() : new StringBuilder().Append(((int)time.TotalSeconds).ToString()).Append(" ").Append(Sec).ToString();
            }

            // An item of any other type has an empty prefix and a zero duration.
            return start + TimeHoursMinutes;
        }

        #endregion

        #region Encrypt Decrypt Data

        public static string EncryptData(string key, string plainText)
        {
            string EncryptedStr = string.Empty;
            // An empty or whitespace-only key returns an empty string without encrypting. A null
            // key reaches Trim and throws, and a null plainText throws in GetBytes.
            if ((key != string.Empty) && (key.Trim() != ""))
            {
                byte[] plainTextBytes = UTF8Encoding.UTF8.GetBytes(plainText);
                byte[] keyBytes;
                using (MD5CryptoServiceProvider keyHash = new MD5CryptoServiceProvider())
                {
                    // MD5 turns any key into 16 bytes, a key length TripleDES accepts, so keys of
                    // any length work. DecryptData derives the same bytes from the same key.
                    keyBytes = keyHash.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                    keyHash.Clear();
                }

                using (TripleDESCryptoServiceProvider tripleKeyProvider = new TripleDESCryptoServiceProvider())
                {
                    tripleKeyProvider.Key = keyBytes;
                    // ECB with PKCS7 pads to 8-byte blocks: 5 bytes of text become 8 cipher bytes
                    // and 12 Base64 characters, and 8 bytes become 16 cipher bytes and 24
                    // characters. DecryptData must use the same mode and padding.
                    tripleKeyProvider.Mode = CipherMode.ECB;
                    tripleKeyProvider.Padding = PaddingMode.PKCS7;
                    ICryptoTransform transform = tripleKeyProvider.CreateEncryptor();
                    byte[] CipherBytes = transform.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);
                    tripleKeyProvider.Clear();
                    EncryptedStr = Convert.ToBase64String(CipherBytes, 0, CipherBytes.Length);
                }
            }
            return EncryptedStr;
        }

        public static string DecryptData(string key, string cipherString)
        {
            string DecryptedStr = string.Empty;
            // A null or empty key or cipher text returns an empty string. Unlike in EncryptData, a
            // whitespace-only key is accepted here. Text that is not Base64 throws
            // FormatException, and it is not caught.
            if (key != null && key != string.Empty && cipherString != null && cipherString != string.Empty)
            {
                byte[] keyBytes; byte[] cipherBytes;
                cipherBytes = Convert.FromBase64String(cipherString);
                using (MD5CryptoServiceProvider keyHash = new MD5CryptoServiceProvider())
                {
                    keyBytes = keyHash.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                    keyHash.Clear();
                }
                using (TripleDESCryptoServiceProvider tripleKeyProvider = new TripleDESCryptoServiceProvider())
                {
                    tripleKeyProvider.Key = keyBytes;
                    tripleKeyProvider.Mode = CipherMode.ECB;
                    tripleKeyProvider.Padding = PaddingMode.PKCS7;
                    ICryptoTransform transform = tripleKeyProvider.CreateDecryptor();
                    byte[] plainTextBytes = transform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    tripleKeyProvider.Clear();
                    DecryptedStr = UTF8Encoding.UTF8.GetString(plainTextBytes);
                }
            }
            return DecryptedStr;
        }

        /// <summary>
        /// Encrypts data using data protection API(DPAPI).
        /// </summary>
        /// <param name="strDataToProtect">Data to be encrypted.</param>
        /// <returns>Returns encrypted data.</returns>
        public static string ProtectData(string strDataToProtect)
        {
            // Null and empty values pass through unchanged, and UnprotectData returns them
            // unchanged in the same way.
            if (string.IsNullOrEmpty(strDataToProtect))
            {
                return strDataToProtect;
            }

            Byte[] AdditionalEntropy = { 0, 0, 0, 0, 0 };
            string encryptedData = string.Empty;
            try
            {
                // Encoding.Default is the system code page, and UnprotectData decodes with that
                // same encoding. With CurrentUser scope, only the same Windows user account can
                // unprotect the result.
                Byte[] toEncryptData = System.Text.Encoding.Default.GetBytes(strDataToProtect);

                encryptedData = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(toEncryptData, AdditionalEntropy, System.Security.Cryptography.DataProtectionScope.CurrentUser));
            }
            catch (Exception ex)
            {
                // On failure the error is logged and an empty string is returned instead of the
                // data.
                ExceptionLogger.AppendToLog(ex);
            }
            return encryptedData;
        }

        /// <summary>
        /// Decrypts data using data protection API(DPAPI).
        /// </summary>
        /// <param name="strProtectedData">Data to be decrypted.</param>
        /// <returns>Returns decrypted data.</returns>
        public static string UnprotectData(string strProtectedData)
        {
            if (string.IsNullOrEmpty(strProtectedData))
            {
                return strProtectedData;
            }
            Byte[] AdditionalEntropy = { 0, 0, 0, 0, 0 };
            string decryptedData = string.Empty;
            try
            {
                // Input that is not Base64, or that another user protected, fails here; the error
                // is logged and an empty string returned.
                Byte[] toDecryptData = Convert.FromBase64String(strProtectedData);
                decryptedData = System.Text.Encoding.Default.GetString(System.Security.Cryptography.ProtectedData.Unprotect(toDecryptData, AdditionalEntropy, System.Security.Cryptography.DataProtectionScope.CurrentUser));
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
            return decryptedData;
        }


        #endregion

        #region Shared ReadWrite XML

        /// <summary>
        /// Converts position from double to string.
        /// </summary>
        /// <param name="position">position to be converted.</param>
        /// <returns>string converted position.</returns>
        public string ConvertPositionToString(double position)
        {
            // The fixed en-US culture always writes a period as the decimal separator, so 12.5 is
            // written as 12.5 and ConvertStringToPosition reads it back even where a comma is the
            // local separator.
            return Convert.ToString(position, new CultureInfo("en-US"));
        }

        /// <summary>
        /// Converts position from string to double.
        /// </summary>
        /// <param name="position">position to be converted.</param>
        /// <returns>double converted position.</returns>
        public double ConvertStringToPosition(string position)
        {
            // Parses with the same en-US culture as ConvertPositionToString. Non-numeric text
            // throws FormatException, and null returns 0.
            return Convert.ToDouble(position, new CultureInfo("en-US"));
        }

        /// <summary>
        /// To get default file content
        /// </summary>
        /// <returns>Returns stringbuilder with file content</returns>
        public static StringBuilder GetDefaultXMLData()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Produces an XML declaration and an empty DataRoot carrying the current
                // application version. LoadXMLFile writes exactly this text over a file that fails
                // to parse.
                sb.Append("<" + "?" + "xml version=\"1.0\" encoding=\"UTF-8\"" + "?" + ">" + "<DataRoot Version=\"" + ApplicationAssemblyVersion.ToString() + "\"></DataRoot>");
                return sb;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // Returns null, after logging, if building the text throws.
                return null;
            }
        }

        /// <summary>
        /// Loads file into Xml Document; a corrupt file is replaced by the default content.
        /// </summary>
        /// <param name="XMLFileName"></param>
        /// <returns></returns>
        public XmlDocument LoadXMLFile(string XMLFileName)
        {
            try
            {
                // Returns null when the shared data folder, the XML folder or the file itself is
                // missing, or when loading throws. The folder checks use the shared data paths
                // even when XMLFileName lies elsewhere.
                if (Directory.Exists(strAppTouchSmartDataPath))
                {
                    if (Directory.Exists(strXMLPath))
                    {
                        if (File.Exists(XMLFileName))
                        {
                            XmlTextReader XmlReader1 = new XmlTextReader(XMLFileName);
                            // A null resolver stops the reader from fetching external DTDs or
                            // entities that the file names.
                            XmlReader1.XmlResolver = null;
                            XmlDocument XmlDoc = new XmlDocument();
                            try
                            {
                                XmlDoc.Load(XmlReader1);
                            }
                            catch (Exception ex)
                            {
                                if (ex is IOException)
                                {
                                    // On an I/O error, such as another process holding the file,
                                    // it waits one second and loads once more with the same
                                    // reader. A second failure escapes to the outer catch, and the
                                    // method returns null.
                                    Thread.Sleep(1000);
                                    XmlDoc.Load(XmlReader1);
                                }
                                else if (ex is XmlException)
                                {
                                    try
                                    {
                                        // A file that is not well-formed XML is treated as
                                        // corrupt. The document is loaded from the default
                                        // content, and the file on disk is overwritten with that
                                        // content, which discards its old data.
                                        StringBuilder sb = new StringBuilder();
                                        sb = GetDefaultXMLData();
                                        XmlDoc.LoadXml(sb.ToString());

                                        // The reader is closed before the file is reopened with
                                        // FileMode.Create, because the reader's open handle would
                                        // otherwise block the rewrite.
                                        XmlReader1.Close();

                                        #region Create File If Not Exists
                                        FileStream fileStream1 = new FileStream(XMLFileName, FileMode.Create);
                                        StreamWriter writer1 = new StreamWriter(fileStream1);
                                        writer1.Write(sb);
                                        writer1.Close();
                                        fileStream1.Close();
                                        #endregion
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                            // If loading left no root element, the file is read again from scratch
                            // with a new reader and document.
                            if (XmlDoc == null || XmlDoc.DocumentElement == null)
                            {
                                XmlReader1 = new XmlTextReader(XMLFileName);
                                XmlReader1.XmlResolver = null;

                                XmlDoc = new XmlDocument();
                                XmlDoc.Load(XmlReader1);
                            }
                            XmlReader1.Close();

                            //Sets attribute if does not exists
                            if (XmlDoc != null && XmlDoc.DocumentElement != null)
                            {
                                Version dataVersion = ApplicationAssemblyVersion;
                                // AppVersion is added or refreshed in memory only. It reaches disk
                                // only when a caller saves the document, as UpdateCalendarDate
                                // does.
                                if (!XmlDoc.DocumentElement.HasAttribute("AppVersion"))
                                {
                                    XmlAttribute appVersionAttribute = XmlDoc.CreateAttribute("AppVersion");
                                    appVersionAttribute.Value = ApplicationAssemblyVersion.ToString();
                                    XmlDoc.DocumentElement.Attributes.Append(appVersionAttribute);
                                }
                                else
                                {
                                    // dataVersion keeps the version the file was written with
                                    // before the stamp is refreshed. A malformed AppVersion value
                                    // throws, and the method then returns null.
                                    Version fileVersion = new Version(XmlDoc.DocumentElement.GetAttribute("AppVersion"));
                                    dataVersion = fileVersion;
                                    if (fileVersion != ApplicationAssemblyVersion)
                                    {
                                        XmlDoc.DocumentElement.SetAttribute("AppVersion", ApplicationAssemblyVersion.ToString());
                                    }
                                }


                                if (dataVersion.Major < 3)
                                {
                                    BelreRio.CommonControls.Common.IsRemoveImageStroke = true;
                                }
                                else
                                {
                                    BelreRio.CommonControls.Common.IsRemoveImageStroke = false;
                                }
                            }
                            return XmlDoc;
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
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Loads the events file into Xml Document.
        /// </summary>
        public XmlDocument LoadEventXMLFile()
        {
            return LoadXMLFile(EventsFile);
        }

        /// <summary>
        /// Loads the events e-mail file into Xml Document.
        /// </summary>
        public XmlDocument LoadEventEMailXMLFile()
        {
            return LoadXMLFile(EventsEmailFile);
        }

        /// <summary>
        /// Checks whether the tag exists in Element.
        /// </summary>
        /// <param name="TagName">tag name to be searched</param>
        /// <param name="xeleNode">xml element that contains all element or sub element which is to be checked</param>
        /// <returns>true if exists otherwise false</returns>
        public bool CheckTagExists(string TagName, XmlElementEx xeleNode)
        {
            // A null element counts as not having the tag.
            if (xeleNode != null)
            {
                return xeleNode.CheckTagExists(TagName);
            }
            return false;
        }

        /// <summary>
        /// Check whether the tag is null or empty
        /// </summary>
        /// <param name="TagName"></param>
        /// <param name="xeleNode"></param>
        /// <returns></returns>
        public static bool CheckIFTagIsEmpty(string TagName, XmlElementEx xeleNode)
        {
            if (xeleNode != null)
            {
                return xeleNode.CheckTagExists(TagName);
            }
            return false;
        }

        /// <summary>
        /// Gets specified node list based on xpath path
        /// </summary>
        /// <param name="strXMLFileName">xml path file name</param>
        /// <param name="strNodePath">xml path</param>
        /// <returns>node list that maches the xpath.</returns>
        public XmlNodeList GetXMLNodeList(string strXMLFileName, string strNodePath)
        {
            // Returns null when LoadXMLFile supplies no document. The path is evaluated from the
            // root element, so relative paths start below DataRoot, and absolute ones such as
            // /DataRoot/User also work.
            XmlDocument XmlDoc = LoadXMLFile(strXMLFileName);
            if (XmlDoc != null)
            {
                XmlElement Root = XmlDoc.DocumentElement;
                return Root.SelectNodes(strNodePath);
            }
            return null;

        }

        #endregion

        #region XML Date&Calendar DateTime format Conversion

        /// <summary>
        /// Converts date from string to DateTime object.
        /// </summary>
        /// <param name="Date">String date to be converted.</param>
        /// <returns>DateTime converted Date.</returns>
        public DateTime ConvertStringToDate(string Date)
        {
            // Expects the 14-digit ConvertDateToString layout. Input shorter than 8 characters
            // throws at Insert, which is outside the try.
            DateTime dt = DateTime.Now;
            Date = Date.Insert(8, "T");

            // The callee catches its own errors and returns DateTime.MinValue, so malformed text
            // yields MinValue here rather than the DateTime.Now default.
            try { dt = ConvertToDateTimeFormat(Date); }
            catch { }
            return dt;
        }

        /// <summary>
        /// Converts date from string to DateTime object.
        /// </summary>
        /// <param name="Date">String date to be converted.</param>
        /// <returns>DateTime converted Date.</returns>
        public DateTime ConvertDefaultStringToDate(string Date)
        {
            DateTime dt = DateTime.Now;
            // Works like ConvertStringToDate but calls ConvertDefaultToDateTimeFormat, which takes
            // the year as the current culture's calendar counts it.
            Date = Date.Insert(8, "T");

            try { dt = ConvertDefaultToDateTimeFormat(Date); }
            catch { }
            return dt;
        }

        /// <summary>
        /// Converts date in string to DateTime.
        /// </summary>
        /// <param name="Date">string</param>
        /// <returns>DateTime</returns>
        public static DateTime ConvertToDate(string Date)
        {
            // Parses with en-US rules, so a value such as 3/4 is read month first. Unparseable
            // text throws.
            return DateTime.Parse(Date, new CultureInfo("en-US"));
        }

        /// <summary>
        /// Converts date from DateTime to string object.
        /// </summary>
        /// <param name="Date">DateTime date to be converted.</param>
        /// <returns>String converted Date.</returns>
        public string ConvertDateToString(DateTime Date)
        {
            // The digits come from the thread's current calendar. With a Gregorian culture,
            // 2:30:00 PM gives a string ending in 143000.
            return Date.ToString(_strDateFormat);
        }

        /// <summary>
        /// Converts DateTime From xml File in format yyyyMMddTHHmmss with Current Culture  MinDateTime.
        /// </summary>
        /// <param name="Date"></param>
        /// <returns></returns>
        public DateTime ConvertToDateTimeFormat(string Date)
        {
            DateTime dt;
            dt = new DateTime();
            try
            {
                // Splits the YYYYMMDDThhmmss text at the T, then inserts dashes after the year and
                // after the month, so YYYYMMDD becomes YYYY-MM-DD.
                string[] DateTimeStr = Date.Split(new char[] { 'T' });
                string strDate = DateTimeStr[0];

                strDate = strDate.Insert(4, "-"); strDate = strDate.Insert(7, "-");

                int iYear = Convert.ToInt32(strDate.Split(new char[] { '-' })[0]);


                // Without a time part, the time comes from the culture calendar's minimum date,
                // whose time of day is midnight, so the result falls at 00:00:00.
                string strTime = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString();

                if (DateTimeStr.Length > 1)
                {
                    strTime = DateTimeStr[1];
                    // hhmmss gains colons at positions two and five, so 143000 becomes 14:30:00.
                    strTime = strTime.Insert(2, ":"); strTime = strTime.Insert(5, ":");
                }
                DateTime splitDate = Convert.ToDateTime(strDate);
                DateTime splitTime = Convert.ToDateTime(strTime);


                // Date and time are parsed separately with the current culture and recombined. Any
                // parse error is swallowed, and DateTime.MinValue, the value of new DateTime(), is
                // returned.
                dt = new DateTime(splitDate.Year, splitDate.Month, splitDate.Day, splitTime.Hour, splitTime.Minute, splitTime.Second, splitTime.Millisecond);
            }
            catch (Exception)
            {
            }

            return dt;
        }

        /// <summary>
        /// Converts DateTime From xml File in format yyyyMMddTHHmmss with Default Culture MinDateTime.
        /// </summary>
        /// <param name="Date"></param>
        /// <returns></returns>
        public DateTime ConvertDefaultToDateTimeFormat(string Date)
        {
            DateTime dt;
            dt = new DateTime();
            try
            {
                string[] DateTimeStr = Date.Split(new char[] { 'T' });
                string strDate = DateTimeStr[0];

                strDate = strDate.Insert(4, "-"); strDate = strDate.Insert(7, "-");

                int iYear = Convert.ToInt32(strDate.Split(new char[] { '-' })[0]);



                string strTime = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString();

                if (DateTimeStr.Length > 1)
                {
                    strTime = DateTimeStr[1];
                    strTime = strTime.Insert(2, ":"); strTime = strTime.Insert(5, ":");
                }
                DateTime splitDate = Convert.ToDateTime(strDate);
                DateTime splitTime = Convert.ToDateTime(strTime);

                // The year is taken as the current culture's calendar counts it. Under a Gregorian
                // culture this equals splitDate.Year, and the constructor then uses the value as a
                // Gregorian year.
                int year = DateTimeFormatInfo.CurrentInfo.Calendar.GetYear(splitDate);
                dt = new DateTime(year, splitDate.Month, splitDate.Day, splitTime.Hour, splitTime.Minute, splitTime.Second, splitTime.Millisecond);
            }
            catch (Exception)
            {
            }

            return dt;
        }

        /// <summary>
        /// Converts DateTime In string to DateTime in application string format.
        /// </summary>
        /// <param name="Date"></param>
        /// <returns></returns>
        public string ConvertToGCalDateFormat(string Date)
        {
            CultureInfo cl = CultureInfo.GetCultureInfo("en-US");
            // Expects exactly YYYYMMDDhhmmss with no T. Shorter input throws, and nothing here
            // catches it.
            string strDate = Date.Substring(0, 8);
            string strTime = Date.Substring(8);

            string DateSeperator = cl.DateTimeFormat.DateSeparator;
            string TimeSeperator = cl.DateTimeFormat.TimeSeparator;

            // Inserts en-US separators, so YYYYMMDD becomes YYYY/MM/DD and 143000 becomes
            // 14:30:00. Both parts are then parsed separately and rejoined.
            strDate = strDate.Insert(4, DateSeperator); strDate = strDate.Insert(7, DateSeperator);
            strTime = strTime.Insert(2, TimeSeperator); strTime = strTime.Insert(5, TimeSeperator);

            DateTime PartDate = DateTime.Parse(strDate);
            DateTime PartTime = DateTime.Parse(strTime);

            DateTime dt = new DateTime(PartDate.Year, PartDate.Month, PartDate.Day, PartTime.Hour, PartTime.Minute, PartTime.Second, PartTime.Millisecond);

            // The s pattern yields YYYY-MM-DDThh:mm:ss with no offset, so the example above ends
            // in T14:30:00.
            return dt.ToString("s");
        }

        /// <summary>
        /// Converts date from WCal to new date time format.
        /// </summary>
        /// <param name="Date">Date to be formated.</param>
        /// <returns>Returns formatted DateTime</returns>
        public string ConvertToWCalDateFormat(string Date)
        {
            // A pure text edit with no validation: YYYYMMDDhhmmss becomes YYYYMMDDThhmmssZ, with a
            // T after the date and a Z appended at the end.
            Date = Date.Insert(8, "T");
            Date = Date.Insert(Date.Length, "Z");
            return Date;
        }


        #endregion

        #region Calendars

        /// <summary>
        /// Gets current calendar latest provider sync date.
        /// </summary>
        /// <param name="CalendarName">Name of the calendar</param>
        /// <returns>DateTime</returns>
        public DateTime GetCalendarLastUpdatedDate(string CalendarName)
        {
            // Throws if LoadXMLFile returns null, since DocumentElement is read without a check.
            // Every child of the root is expected to be an element with a Provider attribute.
            XmlDocument xdDocument = LoadXMLFile(CalendarsFile);
            XmlElement xleRoot = xdDocument.DocumentElement;
            XmlElement xleChild;
            // Returned when no calendar matches: the culture calendar's minimum date, written in
            // en-US form so that the en-US parse below accepts it.
            string LastDatePresent = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString(new CultureInfo("en-US"));
            foreach (XmlNode xmlnode in xleRoot)
            {
                xleChild = xmlnode as XmlElement;
                // Provider names match case-insensitively. The first match supplies
                // LastCalUpdated, and a match that lacks that element throws.
                if (xleChild.GetAttribute("Provider").ToLower() == CalendarName.ToLower())
                {
                    LastDatePresent = xleChild.GetElementsByTagName("LastCalUpdated").Item(0).InnerXml;
                    break;
                }
            }
            return Convert.ToDateTime(LastDatePresent, new CultureInfo("en-US"));
        }

        /// <summary>
        /// Gets current calendar latest application sync date.
        /// </summary>
        /// <param name="CalendarName">Name of the calendar</param>
        /// <returns>DateTime</returns>
        public DateTime GetApplicationLastUpdatedDate(string CalendarName)
        {
            XmlDocument xdDocument = LoadXMLFile(CalendarsFile);
            XmlElement xleRoot = xdDocument.DocumentElement;
            XmlElement xleChild;
            string LastDatePresent = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString(new CultureInfo("en-US"));
            foreach (XmlNode xmlnode in xleRoot)
            {
                xleChild = xmlnode as XmlElement;
                if (xleChild.GetAttribute("Provider").ToLower() == CalendarName.ToLower())
                {
                    // The loop doesn't stop at a match, so if several elements share the provider
                    // name, the last one's LastAppUpdated is returned.
                    LastDatePresent = xleChild.GetElementsByTagName("LastAppUpdated").Item(0).InnerXml;
                }
            }

            return Convert.ToDateTime(LastDatePresent, new CultureInfo("en-US"));
        }

        /// <summary>
        /// Updates current calendar latest provider sync date.
        /// </summary>
        /// <param name="dateLastUpdatedDate">Date of Last Updated.</param>
        /// <param name="strProvider">Provider Name</param>
        public void UpdateCalendarLastUpdatedDate(DateTime dateLastUpdatedDate, string strProvider)
        {
            UpdateCalendarDate("LastCalUpdated", dateLastUpdatedDate, strProvider);
        }

        /// <summary>
        /// Updates the date the calendar was last synchronized with the provider.
        /// </summary>
        /// <param name="dateLastSyncDate">Date of Last Sync.</param>
        /// <param name="strProvider">Provider Name</param>
        public void UpdateLastSyncDate(DateTime dateLastSyncDate, string strProvider)
        {
            UpdateCalendarDate("LastSyncDate", dateLastSyncDate, strProvider);
        }

        /// <summary>
        /// Writes the date into the TagName child of the first calendar whose Provider matches
        /// case-insensitively, creating the child if absent, and then saves the whole file. If no
        /// provider matches, nothing is saved. Any exception, a missing file included, is logged
        /// and swallowed.
        /// </summary>
        private void UpdateCalendarDate(string TagName, DateTime dateToSave, string strProvider)
        {
            try
            {
                XmlDocument xdDocument = LoadXMLFile(CalendarsFile);
                XmlElement xleRoot = xdDocument.DocumentElement;
                XmlElement xleChild;
                foreach (XmlNode xmlnode in xleRoot)
                {
                    xleChild = xmlnode as XmlElement;
                    if (xleChild != null && xleChild.GetAttribute("Provider").ToLower() == strProvider.ToLower())
                    {
                        XmlNode xmlDateNode = xleChild.GetElementsByTagName(TagName).Item(0);
                        if (xmlDateNode == null)
                        {
                            xmlDateNode = xleChild.AppendChild(xdDocument.CreateElement(TagName));
                        }
                        // The date is stored in en-US form, the culture the Get methods parse
                        // with, so values round-trip. The save also persists any AppVersion stamp
                        // that LoadXMLFile added.
                        xmlDateNode.InnerXml = dateToSave.ToString(new CultureInfo("en-US"));
                        xdDocument.Save(CalendarsFile);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #endregion

        #region Time Zones

        /// <summary>
        /// Tells LoadTimeZoneName whether its key is a zone name or an offset.
        /// </summary>
        public enum TimeZoneType
        {
            Local,
            LocalOffset
        };

        /// <summary>
        /// Gets the time zone code (Olson id) of the zone whose standard name or offset is the key.
        /// </summary>
        /// <param name="strKey">Windows standard name (Local) or offset such as "+053000" (LocalOffset)</param>
        /// <param name="timeZoneType">What the key is</param>
        /// <returns>Time zone code, empty if none</returns>
        public string LoadTimeZoneName(string strKey, TimeZoneType timeZoneType)
        {
            try
            {
                // Local looks the key up by the TimeZone field and LocalOffset by the ZoneOffset
                // field. A missing code gives an empty string, and so does any exception, after it
                // is logged.
                TimeZoneDetails objTimeZoneDetails = new TimeZoneDetails().getTimeZoneDetails(timeZoneType == TimeZoneType.Local ? "TimeZone" : "ZoneOffset", strKey);
                return objTimeZoneDetails.TimeZoneCode ?? string.Empty;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return string.Empty;
            }
        }

        #endregion


        #region XPath Queries

        /// <summary>
        /// To get sorted xml data
        /// </summary>
        /// <param name="FileName">Xml file to be queried</param>
        /// <param name="SortExpression">string</param>
        /// <param name="SortOrder">XmlSortOrder</param>
        /// <param name="DataType">XmlDataType</param>
        /// <returns>Returns XPathNodeIterator with sorted data</returns>
        public XPathNodeIterator GetSortedList(string FileName, string SortExpression, XmlSortOrder SortOrder, XmlDataType DataType)
        {

            XPathDocument XDoc;
            // The whole file is read into a read-only XPathDocument, external resources are not
            // resolved, and the reader is closed once loading ends.
            using (XmlTextReader XReader = new XmlTextReader(FileName))
            {
                XReader.XmlResolver = null;
                XDoc = new XPathDocument(XReader);
            }
            XPathNavigator XNav = XDoc.CreateNavigator();
            XPathExpression XPathExpr = null;
            // Only the notes, lists, events and event-type files get a node path. The comparison
            // is by exact string value, so callers must pass these same constants; for any other
            // file the expression stays null.
            if (FileName == NotesFile)
                XPathExpr = XNav.Compile("DataRoot/Note");
            else if (FileName == ListFile)
                XPathExpr = XNav.Compile("DataRoot/List");
            else if (FileName == EventsFile)
                XPathExpr = XNav.Compile("DataRoot/Event");
            else if (FileName == EventTypeFile)
                XPathExpr = XNav.Compile("DataRoot/EventType");
            // An empty SortExpression keeps document order. Otherwise nodes are sorted by that
            // expression using the given order and data type.
            if (SortExpression != string.Empty)
                XPathExpr.AddSort(SortExpression, SortOrder, XmlCaseOrder.None, "", DataType);

            return XNav.Select(XPathExpr);
        }

        /// <summary>
        /// Gets sorted events from XML file.
        /// </summary>
        /// <param name="FileName">XML FileName.</param>
        /// <param name="SortExpression">XML SortExpression.</param>
        /// <param name="SortOrder">XMl SortOrder.</param>
        /// <param name="DataType">XML DataType</param>
        /// <returns>XmlDocument Output.</returns>
        public XmlDocument GetSortedXMLData(string FileName, string SortExpression, XmlSortOrder SortOrder, XmlDataType DataType, DateTime StartDate, DateTime EndDate)
        {
            XmlDocument xmldocFinal = new XmlDocument();
            XPathDocument xpdoc;
            using (XmlTextReader XReader = new XmlTextReader(FileName))
            {
                XReader.XmlResolver = null;
                xpdoc = new XPathDocument(XReader);
            }
            XPathNavigator XNav = xpdoc.CreateNavigator();
            XPathExpression XPathExpr = null;

            if (FileName == NotesFile)
                XPathExpr = XNav.Compile("DataRoot/Note");
            else if (FileName == ListFile)
                XPathExpr = XNav.Compile("DataRoot/List");
            else if (FileName == EventsFile)
            {
                // Keeps events whose dates, stripped of dashes, spaces and colons, fall strictly
                // between the bounds. A stored YYYY-MM-DD hh:mm becomes the 12-digit number
                // YYYYMMDDhhmm and is compared with StartDate and EndDate in the same form. An
                // event starting exactly at StartDate or ending exactly at EndDate is excluded.
                XPathExpr = XNav.Compile("DataRoot/Event" + "[(number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':'," + "''))  >'" + Convert.ToInt64(StartDate.ToString("yyyyMMddHHmm")) + "'" + " and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <'" + Convert.ToInt64(EndDate.ToString("yyyyMMddHHmm")) + "'" + ")]");
            }

            if (SortExpression != string.Empty)
                XPathExpr.AddSort(SortExpression, SortOrder, XmlCaseOrder.None, "", DataType);
            XPathNodeIterator Iterator = XNav.Select(XPathExpr);

            // Matching nodes are copied in sorted order under a new Document root, so the result
            // no longer has the source file's DataRoot root.
            xmldocFinal.InnerXml = "<Document></Document>";
            XmlElement xmleRoot = xmldocFinal.DocumentElement;
            while (Iterator.MoveNext())
            {
                if (Iterator != null)
                {
                    if (Iterator.Current != null)
                        xmleRoot.InnerXml += Iterator.Current.OuterXml;
                }
            }
            return xmldocFinal;
        }

        #endregion
        #region Modify Strings to Objects
        //In string which contains & is equals to &amp; in xml file
        public static String ModifyString(String str)
        {

            // Null and empty values are returned as they are.
            if (str != string.Empty && str != null)
            {
                // The ampersand is replaced first, so the entities added by the later replacements
                // aren't escaped a second time: a<b becomes a&lt;b, not a&amp;lt;b.
                str = str.Replace("&", "&amp;");
                str = str.Replace("<", "&lt;");
                str = str.Replace(">", "&gt;");
                str = str.Replace("'", "&apos;");
                str = str.Replace("\"", "&quot;");
            }
            return str;
        }

        //In string which contains &amp; is equals to & Print

        public static String ModifyStringForPrint(String str)
        {
            // Reverses ModifyString's five replacements; null and empty values pass through.
            if (str != string.Empty && str != null)
            {
                str = str.Replace("&amp;", "&");
                str = str.Replace("&lt;", "<");
                str = str.Replace("&gt;", ">");
                str = str.Replace("&apos;", "'");
                str = str.Replace("&quot;", "\"");
            }
            return str;
        }
        #endregion

        #region Miscellaneous Calendar Methods

        /// <summary>
        /// Gets new event id.
        /// </summary>
        /// <returns>string</returns>
        public string GetNewEventId()
        {
            // The 2 ms pause makes back-to-back calls read different clock values, so their ids
            // differ.
            Thread.Sleep(new TimeSpan(0, 0, 0, 0, 2));
            string EId;

            // The id is the 14-digit timestamp, then the millisecond (one to three digits), then
            // the tick count, each taken from a separate DateTime.Now read. The replacements strip
            // any dashes, culture time separators or spaces that appear.
            EId = DateTime.Now.ToString("yyyyMMddHHmmss") + DateTime.Now.Millisecond.ToString() + DateTime.Now.Ticks.ToString();
            EId = EId.Replace("-", "");
            EId = EId.Replace(DateTimeFormatInfo.CurrentInfo.TimeSeparator, "");
            EId = EId.Replace(" ", "");

            return EId;
        }

        /// <summary>
        /// Validates whether an Object property contains a valid value; used to verify values for top and left margins of a popupObject.
        /// </summary>
        /// <param name="Property">string property</param>
        /// <returns>Returns true if property has valid value.</returns>
        public bool ValidateEventObjectProperty(string Property)
        {
            // Null, empty, and none in any casing count as having no value.
            if (Property != null && Property != string.Empty && Property != "" && Property.ToLower() != "none")
                return true;
            return false;
        }

        /// <summary>
        /// Gets family ID from Users file
        /// </summary>
        /// <returns>Returns family id</returns>
        public int GetFamilyID()
        {
            // Returns the Id attribute of the first user whose UserName text is exactly Everyone.
            // It returns 0 when the file can't be loaded or no such user exists, and a user
            // element without UserName throws.
            XmlNodeList xlstUserNameNodes = GetXMLNodeList(UsersFile, "/DataRoot/User");
            int ID = 0;
            if (xlstUserNameNodes != null)
            {
                int Counter = xlstUserNameNodes.Count;
                if (Counter > 0)
                {
                    for (int index = 0; index < Counter; index++)
                    {
                        XmlElement xleUser = (XmlElement)xlstUserNameNodes.Item(index);
                        if (xleUser.GetElementsByTagName("UserName").Item(0).InnerText == "Everyone")
                        {
                            ID = Convert.ToInt32(xleUser.GetAttribute("Id"));
                            break;
                        }
                    }
                }
            }
            return ID;
        }

        #endregion


        #region Common Methods
        /// <summary>
        /// To check whetehr provided application process name is already running or not
        /// </summary>
        /// <param name="processName">Provide app process name</param>
        /// <returns>true if running, false if not</returns>
        public static bool IsProcessRunning(string processName)
        {
            // GetProcessesByName takes the name without an extension, and one or more matches
            // count as running. A null name throws at ToLower.
            string process = processName.ToLower();
            bool IsRunning = false;
            Process[] listProc = Process.GetProcessesByName(process);
            if (listProc.Length >= 1)
            {
                IsRunning = true;
            }
            return IsRunning;
        }

        /// <summary>
        /// To created sample XMl data with root element and return.
        /// </summary>
        /// <returns></returns>
        public static string CreateSampleDataRoot()
        {
            StringBuilder sb = new StringBuilder();
            // Unlike GetDefaultXMLData, this root declares the xsi and xsd namespace prefixes and
            // has no Version attribute.
            sb.Append("<" + "?" + "xml version=\"1.0\" encoding=\"utf-8\"" + "?" + ">" + "<" + "DataRoot" + " " + "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" + " " + "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"" + " " + ">");
            sb.Append("</DataRoot>");
            return sb.ToString();
        }
        #endregion


        /// <summary>
        /// To create (.xml & .png) in external path
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="filename"></param>
        public static void CreateExternalResourcesForSmartlet(Stream stream, string filename)
        {
            // Copies the stream to the file in 200-byte chunks until Read returns 0. An existing
            // file is overwritten, and the input stream is left open for the caller to close.
            byte[] buffer = new byte[200];
            
            using (FileStream output = new FileStream(filename, FileMode.Create))
            {
                int readByteCount;

                while ((readByteCount = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, readByteCount);
                }
            }
        }

        /// <summary>
        /// To create (.png) in external path
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="filename"></param>
        public static void CreateExternalResourceImagesForSmartlet(Stream stream, string filename)
        {
            // Decodes with System.Drawing rather than WPF. Save with only a file name keeps the
            // image's own format, or uses PNG when no encoder exists for that format, whatever
            // extension the name has.
            System.Drawing.Image image = new Bitmap(stream);
            image.Save(filename);
        }
    }
}
