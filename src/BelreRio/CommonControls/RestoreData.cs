/*
 * Keeps a set of XML data files and their folders present and well formed, and tells the
 * application when they have been put back. One shared instance attaches FileSystemWatcher objects
 * to the data folders; when a watched file is deleted or renamed, the handlers re-create missing
 * or truncated files from built-in templates and then raise DataRestored or
 * DataRestoredStationary. Which files are checked depends on a static mode set through
 * GetInstance, and while that mode is Unset the check methods create no files and return false.
 * Other watchers, started on demand, turn smartlet files created in one folder into
 * LaunchAppFromSmartlet events and smartlet files deleted from another into
 * ChangeAppAfterSmartletDeletion events. The class also copies embedded resources out for
 * smartlets and edits smartlet XML in place.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;
using System.Security.AccessControl;
using System.Xml;
using BelreRio.DAL.Common;
using System.Threading;
using System.Windows.Data;
using System.Security.Principal;
using System.Security.Permissions;
using System.Globalization;
using LorvoVan.Common;

namespace BelreRio.CommonControls
{
    /// <summary>
    /// A single instance is built by the static field restoreData through the private constructor,
    /// so the watchers it starts exist once per process. FileSystemWatcher raises its events on
    /// thread-pool threads, so the events this class raises from its handlers run there and not on
    /// the UI thread.
    /// </summary>
    public class RestoreData
    {
        public static RestoreData Instance
        {
            get
            {
                // Returns the instance built during static initialization. Unlike GetInstance it
                // leaves the static file mode as it is, so a caller that only uses Instance
                // depends on some other caller having already picked a mode.
                return restoreData;
            }
        }

        /// <summary>
        /// Each value is mapped to a path by GetFilePath and to a template by GetFileData. A value
        /// added here but missing from those switches gets a null path and an empty template, and
        /// RestoreDataFileIfNotExist then fails on the null path, logs the error and returns false.
        /// </summary>
        public enum StrFileType
        {
            CalendarsFile,
            EventAssignedUserFile,
            EventsEmailFile,
            EventsFile,
            EventTypesFile,
            ListAssignedUserFile,
            ListsEmailFile,
            ListItemFile,
            NotesAssignedUserFile,
            NotesEmailFile,
            ToDoListFile,
            NotesFile,
            ProviderSettingsFile,
            UsersFile,
            UsersEmailFile,
            DeletedEventsFile,
            RecentCacheFile
        };
        /// <summary>
        /// Unset turns the file checks off. Notes selects the note and list files, the media
        /// folders and the users file. Any other set value, which here is only Calendar, selects
        /// the calendar and event files.
        /// </summary>
        public enum fileFilter
        {
            Unset,
            Notes,
            Calendar
        };

        /// <summary>
        /// Static and shared by every caller of GetInstance, so the most recent call decides which
        /// files every later check and every watcher handler restores.
        /// </summary>
        private static fileFilter _fileCreationMode = fileFilter.Unset;
        /// <summary>
        /// Retry count for CheckFileDeletion. An exception raises it by one and the method calls
        /// itself again; the body runs only while the count is below 2. Trace: the first failure
        /// sets it to 1 and retries, a second failure sets it to 2, and that retry skips the work
        /// and resets it to 0.
        /// </summary>
        private int intCounter;
        /// <summary>
        /// Time DataRestored was last raised from CheckFileDeletion. It starts at
        /// DateTime.MinValue, so the first 10-second check passes. The rename handlers do not read
        /// or update it.
        /// </summary>
        private DateTime LastRestoreTime;
        /// <summary>
        /// Same 10-second throttle as LastRestoreTime, kept separately for DataRestoredStationary
        /// so the two events do not hold each other back.
        /// </summary>
        private DateTime LastRestoreTimeStationary;
        public delegate void DataRestoreHandler();
        public delegate void DataRestoreStationaryHandler();
        /// <summary>
        /// LaunchNotes passes the note or list id ("0" for the quick-smartlet contexts), a type
        /// string such as "StationeryNote" or "List", and the NoteState text, which is empty unless
        /// it came from a note file.
        /// </summary>
        public delegate void LaunchAppFromSmartletHandler(string AppID, string NoteType, string NoteState);
        /// <summary>
        /// ChangeNotesStateAfterSmartLetRemoval passes the id cut from the deleted file's name and
        /// "List", "Note" or an empty string as the type.
        /// </summary>
        public delegate void ChangeAppAfterSmartletDeletionHandler(string AppID, string NoteType);
        public event DataRestoreHandler DataRestored;
        /// <summary>
        /// Raised from CheckFileDeletion only inside the branch that requires DataRestored to have
        /// a subscriber, when the deleted file's name contains "stationary".
        /// </summary>
        public event DataRestoreStationaryHandler DataRestoredStationary;
        public event LaunchAppFromSmartletHandler LaunchAppFromSmartlet;
        public event ChangeAppAfterSmartletDeletionHandler ChangeAppAfterSmartletDeletion;

        /// <summary>
        /// Static field initializers run in textual order, so _fileCreationMode is already Unset
        /// when this constructor call starts the watchers.
        /// </summary>
        private static RestoreData restoreData = new RestoreData();
        /// <summary>
        /// Loader shared by LaunchNotes, CheckIfNeededToCreateNewSmartLet and UpdateImageInXML;
        /// each of them treats a null result as a file that could not be loaded.
        /// </summary>
        private CommonDataFunctions objCommon = CommonDataFunctions.Instance;

        private RestoreData()
        {
            // Both watchers attach only if their folders already exist at this moment.
            // CheckAllDataFiles calls AddFileWatcher again when it has to create the data folders,
            // so the data watcher can still start later.
            AddFileWatcher();
            AddFileWatcherForUserFile();
        }
        /// <summary>
        /// GetInstance
        /// </summary>
        /// <param name="FileFilter"></param>
        /// <returns></returns>
        public static RestoreData GetInstance(fileFilter FileFilter)
        {
            // Sets the shared mode before returning the single instance; CheckAllDataFiles and
            // CheckUserDataFile read it on every call, including calls made from watcher handlers.
            _fileCreationMode = FileFilter;
            return RestoreData.Instance;
        }
     
        /// <summary>
        /// Method CheckIfFilePathExists
        /// </summary>
        /// <param name="Path"></param>
        public void CheckIfFilePathExists(string Path)
        {
            // Walks up the path until it finds a folder that exists and stores that folder in
            // Common.FilePath. Example: for "C:\a\b\c" where only "C:\a" exists, it tries
            // "C:\a\b\c", then "C:\a\b", then stores "C:\a". A path with no separator that does
            // not exist gives LastIndexOf -1, and Substring then throws
            // ArgumentOutOfRangeException.
            if (!Directory.Exists(Path))
            {
                // Drops the last segment by cutting at the last platform separator character.
                string ParentDirectory = Path.Substring(0, Path.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                CheckIfFilePathExists(ParentDirectory);
            }
            else
            {
                Common.FilePath = Path;
            }
        }

        /// <summary>
        /// AddFileWatcherForSmartlet
        /// </summary>

        public void AddFileWatcherForSmartlet()
        {
            try
            {
                // Creates the launch folder first, so the watcher below can be attached even on a
                // first run.
                if (!Directory.Exists(CommonDataFunctions.strSmartLetLaunchNotesPath))
                {
                    Directory.CreateDirectory(CommonDataFunctions.strSmartLetLaunchNotesPath);
                }

                if (Directory.Exists(CommonDataFunctions.strSmartLetLaunchNotesPath))
                {
                    FileSystemWatcher filewatcher = new FileSystemWatcher();
                    // Watches the lower-cased launch folder and its subfolders. Every file created
                    // there is handed to LaunchNotes through chkXmlSmartLetLaunchFiles_Created.
                    filewatcher = new FileSystemWatcher(CommonDataFunctions.strSmartLetLaunchNotesPath.ToLower());
                    filewatcher.IncludeSubdirectories = true;
                    filewatcher.EnableRaisingEvents = true;
                    filewatcher.Created += new FileSystemEventHandler(chkXmlSmartLetLaunchFiles_Created);
                }
            }
            catch (Exception ex)
            {
                // Any failure while creating the folder or the watcher is only logged, and no
                // launch events will arrive.
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method LaunchNotes
        /// </summary>
        /// <param name="FileToLuanch"></param>
        public void LaunchNotes(string FileToLuanch)
        {
            // The path is kept in a shared static field on Common before it is read, so other code
            // can see which file triggered the launch.
            Common.FilePathofToLaunchFromSmartCenter = FileToLuanch;
            string NoteId = string.Empty;
            string strNoteType = string.Empty;
            string strNoteState = string.Empty;
            // If the file cannot be loaded or has no root element, nothing is raised.
            XmlDocument doc = objCommon.LoadXMLFile(Common.FilePathofToLaunchFromSmartCenter);
            if (doc != null)
            {
                XmlElement rootElement = doc.DocumentElement;

                if (rootElement != null)
                {
                    string ContextValue = string.Empty;
                    // XmlElement.GetAttribute returns an empty string for a missing attribute, so
                    // a root without Context leaves ContextValue empty and skips the event
                    // entirely.
                    if (!string.IsNullOrEmpty(rootElement.GetAttribute("Context")))
                    {
                        ContextValue = rootElement.GetAttribute("Context");
                    }
                    if (!string.IsNullOrEmpty(ContextValue))
                    {
                        // The five quick-smartlet context values are compared after lower-casing,
                        // so case does not matter. Each one gives id "0", a fixed note type and an
                        // empty state.
                        if (ContextValue.ToLowerInvariant() == "quicksmartlet:note")
                        {
                            NoteId = "0";
                            strNoteType = "StationeryNote";
                        }
                        else if (ContextValue.ToLowerInvariant() == "quicksmartlet:video")
                        {
                            NoteId = "0";
                            strNoteType = "VideoNote";
                        }
                        else if (ContextValue.ToLowerInvariant() == "quicksmartlet:photo")
                        {
                            NoteId = "0";
                            strNoteType = "PhotoNote";
                        }
                        else if (ContextValue.ToLowerInvariant() == "quicksmartlet:audio")
                        {
                            NoteId = "0";
                            strNoteType = "AudioNote";
                        }
                        else if (ContextValue.ToLowerInvariant() == "quicksmartlet:list")
                        {
                            NoteId = "0";
                            strNoteType = "List";
                        }
                        else
                        {

                            // Any other Context is treated as the path of a note or list XML file,
                            // which is loaded to read the id.
                            XmlDocument NotesListDoc = objCommon.LoadXMLFile(ContextValue);
                            if (NotesListDoc != null)
                            {
                                XmlElement NotesListRootElement = NotesListDoc.DocumentElement;
                                // Takes the file name after the last backslash and chooses list or
                                // note by whether it contains "list". Example: "C:\d\MyList.xml"
                                // gives "MyList.xml", which is handled as a list.
                                string TypeOfFile = ContextValue.Substring(ContextValue.LastIndexOf("\\") + 1);
                                if (TypeOfFile.ToLowerInvariant().Contains("list"))
                                {
                                    // An absolute XPath evaluates from the document root whatever
                                    // the context node. If there is no List element the cast
                                    // yields null, GetAttribute throws NullReferenceException, and
                                    // the launch handler logs it.
                                    NotesListRootElement = (XmlElement)NotesListRootElement.SelectSingleNode("/DataRoot/Collection/List");
                                    if (!string.IsNullOrEmpty(NotesListRootElement.GetAttribute("Id")))
                                    {
                                        NoteId = NotesListRootElement.GetAttribute("Id");
                                        strNoteType = "List";
                                    }
                                }
                                else
                                {
                                    // A single note may sit directly under DataRoot or inside
                                    // Collection; the first match in document order is used.
                                    XmlElement SingleNoteElement = (XmlElement)NotesListRootElement.SelectSingleNode("/DataRoot/Note");
                                    if (SingleNoteElement == null)
                                    {
                                        SingleNoteElement = (XmlElement)NotesListRootElement.SelectSingleNode("/DataRoot/Collection/Note");
                                    }

                                    // NoteState is looked up in the opposite order from the note
                                    // element, Collection first and then directly under DataRoot.
                                    XmlElement NotesStateElement = (XmlElement)NotesListRootElement.SelectSingleNode("/DataRoot/Collection/Note/NoteState");
                                    if (NotesStateElement == null)
                                    {
                                        NotesStateElement = (XmlElement)NotesListRootElement.SelectSingleNode("/DataRoot/Note/NoteState");
                                    }

                                    // If the note element is missing, this call throws
                                    // NullReferenceException. If the note has an Id but no
                                    // NoteState is found, the read of InnerXml below throws as
                                    // well.
                                    if (!string.IsNullOrEmpty(SingleNoteElement.GetAttribute("Id")))
                                    {
                                        NoteId = SingleNoteElement.GetAttribute("Id");
                                        strNoteType = "StationeryNote";
                                        strNoteState = NotesStateElement.InnerXml;
                                    }

                                }


                            }


                        }

                        // Raised whenever Context is non-empty, even if the note or list file gave
                        // no Id. In that case the id and type are empty strings.
                        if (LaunchAppFromSmartlet != null)
                        {
                            LaunchAppFromSmartlet(NoteId, strNoteType, strNoteState);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// AddFileWatcher
        /// </summary>
        public void AddFileWatcher()
        {
            try
            {
                // The existence check is on strXMLPath, but the watcher below is rooted at
                // strAppTouchSmartDataPath. The names it reports are relative to that root, which
                // is why the handlers compare against values such as "xml\\notes.xml".
                if (Directory.Exists(CommonDataFunctions.strXMLPath))
                {

                    FileSystemWatcher filewatcher = new FileSystemWatcher();
                    // Renames and deletions anywhere below the root are reported, including those
                    // in subfolders.
                    filewatcher = new FileSystemWatcher(CommonDataFunctions.strAppTouchSmartDataPath.ToLower());
                    filewatcher.IncludeSubdirectories = true;
                    filewatcher.EnableRaisingEvents = true;
                    filewatcher.Renamed+=new RenamedEventHandler(chkXmlFiles_Renamed);
                    filewatcher.Deleted += new FileSystemEventHandler(chkXmlFiles_Deleted);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged only; CheckAllDataFiles will try again if it later has to
                // create the folder.
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method CheckFileDeletion
        /// </summary>
        /// <param name="strFileName"></param>
        private void CheckFileDeletion(string strFileName)
        {
            try
            {
                // The body runs only while fewer than two retries have failed in a row. See
                // intCounter for the trace.
                if (intCounter < 2)
                {
                    // Blocks the watcher's thread-pool thread for one second before any file is
                    // checked.
                    Thread.Sleep(1000);
                    // Both checks re-create missing files before any subscriber test, so files are
                    // restored even when nobody listens to DataRestored. In Unset mode both return
                    // false, so no event follows.
                    bool isUsersFilesPresent = CheckUserDataFile();
                    bool isDataFilesPresent = CheckAllDataFiles();
                    if (DataRestored != null)
                    {
                        if (strFileName.ToLower().Contains("xml\\notes.xml") || (strFileName.ToLower().Contains("xml\\todo") && File.Exists(CommonDataFunctions.NotesFile)))
                        {
                            // isDataFilesPresent is only the result of the last file restored in
                            // CheckAllDataFiles, and isUsersFilesPresent is false in Calendar
                            // mode. So in Calendar mode this path never raises DataRestored.
                            if (isDataFilesPresent)
                            {
                                if (isUsersFilesPresent)
                                {
                                    // Throttles DataRestored to one event per 10 seconds. Trace: a
                                    // deletion at t=0 raises it and stamps the time; at t=7 the
                                    // gap is 7 seconds and it is skipped; at t=11 the gap is 11
                                    // seconds and it is raised.
                                    if (System.DateTime.Now.Subtract(LastRestoreTime).TotalSeconds > 10)
                                    {
                                        LastRestoreTime = System.DateTime.Now;
                                        DataRestored();
                                    }
                                }
                            }
                        }
                        // Checked independently of the notes branch, so one file name can raise
                        // both events.
                        if (strFileName.ToLower().Contains("stationary"))
                        {
                            if (System.DateTime.Now.Subtract(LastRestoreTimeStationary).TotalSeconds > 10)
                            {
                                LastRestoreTimeStationary = System.DateTime.Now;
                                 DataRestoredStationary();
                            }
                        }
                    }
                }
                // Reached after a pass without exceptions, and also after the body was skipped at
                // the retry limit, so the next deletion starts counting from zero.
                intCounter = 0;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // Counts the failure, waits half a second and runs the whole check again for the
                // same name. The recursion stops once intCounter reaches 2.
                intCounter++;
                Thread.Sleep(500);
                CheckFileDeletion(strFileName);
            }
        }
      

        /// <summary>
        /// Method AddFileWatcherForUserFile
        /// </summary>
        public void AddFileWatcherForUserFile()
        {
            try
            {
                // Attaches only if the per-user XML folder exists now. Nothing else shown here
                // re-attaches this watcher after CheckUserDataFile creates the folder.
                if (Directory.Exists(CommonDataFunctions.UsersFileXmlPath))
                {
                    
                    FileSystemWatcher filewatcher = new FileSystemWatcher();
                    filewatcher = new FileSystemWatcher(CommonDataFunctions.UsersFileXmlPath.ToLower());
                    filewatcher.IncludeSubdirectories = true;
                    filewatcher.EnableRaisingEvents = true;
                    filewatcher.Renamed += new RenamedEventHandler(chkUserXmlFiles_Renamed);
                    filewatcher.Deleted += new FileSystemEventHandler(chkUserXmlFiles_Deleted);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method GetFileData
        /// </summary>
        /// <param name="File"></param>
        /// <returns></returns>
        private string GetFileData(StrFileType File)
        {
            // Builds the text written to a new or damaged file. A type with no case returns an
            // empty string.
            StringBuilder strFileData = new StringBuilder();
            switch (File)
            {
                case StrFileType.CalendarsFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot>");
                    // Both timestamps use the earliest date the current culture's calendar
                    // supports, formatted with en-US rules. For the Gregorian calendar that is
                    // 1/1/0001 12:00:00 AM, so any real update time compares as newer.
                    DateTime datetime = System.Globalization.CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime;

                    string dtUpdated = datetime.ToString(new CultureInfo("en-US"));

                    // Two calendar entries with ids 1 and 2, carrying the same provider names as
                    // the two entries in the ProviderSettingsFile template.
                    strFileData.Append("<Calendar Id=\"1\" Provider=\"Google\">" +
                 "<Name>Contoso BelreRio</Name><URI>www.vendor.example</URI>" +
                 "<LastAppUpdated>" + dtUpdated + "</LastAppUpdated>" +
                 "<LastCalUpdated>" + dtUpdated + "</LastCalUpdated>" +
                 "</Calendar>");
                    strFileData.Append("<Calendar Id=\"2\" Provider=\"Windows\">" +
                  "<Name>Contoso BelreRio</Name><URI>www.vendor.example</URI>" +
                 "<LastAppUpdated>" + dtUpdated + "</LastAppUpdated>" +
                 "<LastCalUpdated>" + dtUpdated + "</LastCalUpdated>" +
                 "</Calendar>");

                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.EventAssignedUserFile:
                    // The calendar, event and deleted-event templates have no AppVersion
                    // attribute; the note, list, user, provider and cache templates stamp the
                    // current assembly version on DataRoot.
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot></DataRoot>");
                    break;
                case StrFileType.EventsEmailFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot></DataRoot>");
                    break;
                case StrFileType.EventsFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.EventTypesFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.ListAssignedUserFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.ListItemFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.ListsEmailFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.NotesAssignedUserFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.NotesEmailFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.RecentCacheFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.NotesFile:
                    // Takes the sample content from the WPF application resource
                    // Notes_SampleContent. FindResource throws if the key is missing, and
                    // RestoreDataFileIfNotExist catches that.
                    XmlDataProvider MyDoc = (XmlDataProvider)Application.Current.FindResource("Notes_SampleContent");

                    if (MyDoc != null && MyDoc.Document != null)
                    {
                        // The version is set on the resource's in-memory document, so the shared
                        // resource itself carries the new AppVersion afterwards.
                        XmlElement rootElement = MyDoc.Document.DocumentElement;
                        rootElement = (XmlElement)rootElement.SelectSingleNode("/DataRoot");
                        rootElement.SetAttribute("AppVersion", CommonDataFunctions.ApplicationAssemblyVersion.ToString());
                        // If the resource has no document loaded, nothing is appended and the
                        // notes file is written empty.
                        strFileData.Append(MyDoc.Document.InnerXml);
                    }

                    // The relative path is resolved against the process's current working
                    // directory. The sound file is copied with overwrite every time this template
                    // is built, so AudioPath must already exist; CheckAllDataFiles creates it
                    // before it restores the notes file.
                    if (System.IO.File.Exists("res/Voice_7.wav"))
                    {
                        System.IO.File.Copy("res/Voice_7.wav", CommonDataFunctions.AudioPath + "\\Voice_7.wav", true);
                    }
                    break;
                case StrFileType.ProviderSettingsFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    // Two providers with ids 1 and 2. Each has IsDefault and IsEnabled set to
                    // True, and they differ in e-mail settings and the sync flag.
                    strFileData.Append("<Provider Id=\"1\" Name=\"Google\" SMTPProvider=\"smtp.gmail.com\" UseForIntCal=\"True\" UserForEmailSetting=\"True\" RequireAuthenication=\"True\" IsDefault=\"True\" IsEnabled=\"True\" IsSynchUse=\"False\"/>");
                    strFileData.Append("<Provider Id=\"2\" Name=\"Windows\" SMTPProvider=\"\" UseForIntCal=\"True\" UserForEmailSetting=\"False\" RequireAuthenication=\"False\" IsDefault=\"True\" IsEnabled=\"True\" IsSynchUse=\"True\" />");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.ToDoListFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.UsersFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    // One default user with id 1001, preset pen, font and background values, and
                    // empty names and credentials.
                    strFileData.Append("<User Id=\"1001\" isSameAsIntCal=\"False\">");
                    strFileData.Append("<IsSelected>True</IsSelected>");
                    strFileData.Append("<UserName></UserName>");
                    strFileData.Append("<UserpenBrushColor>#FFAB5B00</UserpenBrushColor>");
                    strFileData.Append("<UserPenSize>10.53</UserPenSize>");
                    strFileData.Append("<UserPenBrushColor>Blue</UserPenBrushColor>");
                    strFileData.Append("<UserFont>Segoe Script</UserFont>");
                    strFileData.Append("<UserNoteBackgroundColor>cars.jpg</UserNoteBackgroundColor>");
                    strFileData.Append("<UserEmail></UserEmail>");
                    strFileData.Append("<DefaultWebCam></DefaultWebCam>");
                    strFileData.Append("<IsFamily>True</IsFamily>");
                    strFileData.Append("<UserIconImage></UserIconImage>");
                    strFileData.Append("<EmailSettings>");
                    strFileData.Append("<EmailSettingsForCalendar isCalSettingEnable=\"True\" isCalSSLEnable=\"True\">");
                    strFileData.Append("<Provider></Provider><UserName></UserName><Password></Password><Port>587</Port>");
                    strFileData.Append("</EmailSettingsForCalendar>");
                    strFileData.Append("<EmailSettingsForNotes isEmailSettingEnable=\"True\" isSSLEnable=\"True\" isSameAsCalendar=\"False\">");
                    strFileData.Append("<Provider></Provider><UserName></UserName><Password></Password><Port>587</Port>");
                    strFileData.Append("</EmailSettingsForNotes></EmailSettings>");
                    strFileData.Append("<CalendarSettings isSameAsCal=\"False\" isSettingsChanged=\"False\">");
                    strFileData.Append("<Calendar></Calendar><CalendarUserName></CalendarUserName><CalendarPassword></CalendarPassword>");
                    strFileData.Append("</CalendarSettings></User>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.UsersEmailFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot AppVersion='" + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    strFileData.Append("</DataRoot>");
                    break;
                case StrFileType.DeletedEventsFile:
                    strFileData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot></DataRoot>");
                    break;
            }
            return strFileData.ToString();
        }

        /// <summary>
        /// Method CheckAllDataFiles
        /// </summary>
        /// <returns></returns>
        public bool CheckAllDataFiles()
        {
            try
            {
                // In Unset mode nothing is created and false is returned, so the deletion and
                // rename handlers do nothing.
                if (_fileCreationMode == fileFilter.Unset)
                {
                    return false;
                }
                bool isrestored = false;
                //check if files exists
                string strFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TouchSmartData";
                // Creates a fixed subfolder of the machine-wide application data folder and adds
                // the access rule from AddDirectorySecurity to it.
                if (!Directory.Exists(strFolderPath))
                {
                    Directory.CreateDirectory(strFolderPath);
                    AddDirectorySecurity(strFolderPath);
                }

                // AddFileWatcher only attaches when strXMLPath exists, so this call adds a watcher
                // only if that folder is already there. Otherwise the call after creating
                // strXMLPath below does it.
                if (!Directory.Exists(CommonDataFunctions.strAppDataPath))
                {
                    Directory.CreateDirectory(CommonDataFunctions.strAppDataPath);
                    AddDirectorySecurity(CommonDataFunctions.strAppDataPath);
                    //Add file watcher only if the directory gets created
                    AddFileWatcher();
                }

                if (!Directory.Exists(CommonDataFunctions.strXMLPath))
                {
                    Directory.CreateDirectory(CommonDataFunctions.strXMLPath);
                    AddDirectorySecurity(CommonDataFunctions.strXMLPath);
                    //Add file watcher only if the directory gets created
                    AddFileWatcher();
                }

                // Notes mode also needs image, stationery, video and audio folders next to the
                // data files.
                if (_fileCreationMode == fileFilter.Notes)
                {
                    if (!Directory.Exists(CommonDataFunctions.ImagesPath))
                    {
                        Directory.CreateDirectory(CommonDataFunctions.ImagesPath);
                        AddDirectorySecurity(CommonDataFunctions.ImagesPath);
                    }
                    if (!Directory.Exists(CommonDataFunctions.StationaryImagesPath))
                    {
                        Directory.CreateDirectory(CommonDataFunctions.StationaryImagesPath);
                        AddDirectorySecurity(CommonDataFunctions.StationaryImagesPath);
                    }

                    // When the stationery folder holds fewer than 12 files, every file from the
                    // relative folder res\Stationary is copied in, overwriting files of the same
                    // name.
                    if (Directory.GetFiles(CommonDataFunctions.StationaryImagesPath).Length < 12)
                    {
                        if (Directory.Exists("res\\Stationary"))
                        {
                            string[] files = Directory.GetFiles("res\\Stationary");
                            foreach (string fileNames in files)
                            {
                                // The target name is the part after the last backslash of the
                                // source path.
                                File.Copy(fileNames, CommonDataFunctions.StationaryImagesPath + "\\" + fileNames.Substring(fileNames.LastIndexOf("\\") + 1), true);
                            }
                        }
                    }

                    if (!Directory.Exists(CommonDataFunctions.VideosPath))
                    {
                        Directory.CreateDirectory(CommonDataFunctions.VideosPath);
                        AddDirectorySecurity(CommonDataFunctions.VideosPath);
                    }
                    if (!Directory.Exists(CommonDataFunctions.AudioPath))
                    {
                        Directory.CreateDirectory(CommonDataFunctions.AudioPath);
                        AddDirectorySecurity(CommonDataFunctions.AudioPath);
                    }

                    // Each call overwrites isrestored, so the method returns only the NotesFile
                    // result. Earlier failures are logged and shown through Common.HandleError but
                    // do not change the return value. NotesFile comes after the audio folder is
                    // created, because its template copies a sound file into it.
                    isrestored = RestoreDataFileIfNotExist(StrFileType.ListAssignedUserFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.ListItemFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.NotesAssignedUserFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.ToDoListFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.ProviderSettingsFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.UsersEmailFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.NotesEmailFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.ListsEmailFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.RecentCacheFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.NotesFile);
                }
                else
                {
                    // Any set mode other than Notes is handled as calendar mode, and here the
                    // result is that of DeletedEventsFile.
                    isrestored = RestoreDataFileIfNotExist(StrFileType.CalendarsFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.EventAssignedUserFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.EventsFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.EventsEmailFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.EventTypesFile);
                    isrestored = RestoreDataFileIfNotExist(StrFileType.DeletedEventsFile);
                }
                return isrestored;
            }
            catch (Exception ex)
            {
                // Errors such as failing to create a folder are logged and reported as false,
                // which stops the handlers from raising DataRestored.
                ExceptionLogger.AppendToLog(ex);
                return false;
            }

        }
        /// <summary>
        /// Method CheckUserDataFile
        /// </summary>
        /// <returns></returns>
        public bool CheckUserDataFile()
        {
            try
            {

                // Same Unset guard as CheckAllDataFiles. The folders below are created in every
                // set mode.
                if (_fileCreationMode == fileFilter.Unset)
                {
                    return false;
                }
                bool isrestored = false;
                // Creates a fixed subfolder of the per-user local application data folder, then
                // the users folder and its XML subfolder.
                string strUserFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TouchSmartData";
                if (!Directory.Exists(strUserFolderPath))
                {
                    Directory.CreateDirectory(strUserFolderPath);
                    AddDirectorySecurity(strUserFolderPath);
                }
                if (!Directory.Exists(CommonDataFunctions.UsersFilePath))
                {
                    Directory.CreateDirectory(CommonDataFunctions.UsersFilePath);
                    AddDirectorySecurity(CommonDataFunctions.UsersFilePath);
                }
                if (!Directory.Exists(CommonDataFunctions.UsersFileXmlPath))
                {
                    Directory.CreateDirectory(CommonDataFunctions.UsersFileXmlPath);
                    AddDirectorySecurity(CommonDataFunctions.UsersFileXmlPath);
                }

                // Only Notes mode restores the users file, so Calendar mode always returns false
                // here.
                if (_fileCreationMode == fileFilter.Notes)
                {
                    isrestored = RestoreDataFileIfNotExist(StrFileType.UsersFile);
                }
                return isrestored;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Method AddDirectorySecurity
        /// </summary>
        /// <param name="FileName"></param>
        private void AddDirectorySecurity(string FileName)
        {
            try
            {
                // Grants the Everyone account full control by reading the folder's access list,
                // adding an allow rule and writing the list back. The method is also called with
                // file paths after a file is rewritten, and any failure is only logged.
                string account = "Everyone";
                FileSystemRights rights = FileSystemRights.FullControl;
                AccessControlType controlType = AccessControlType.Allow;
                DirectoryInfo dInfo = new DirectoryInfo(FileName);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                dSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method RestoreDataFileIfNotExist
        /// </summary>
        /// <param name="File"></param>
        /// <returns></returns>
        private bool RestoreDataFileIfNotExist(StrFileType File)
        {
            // Returns true unless an exception reaches the outer catch, including cases where the
            // inner catch below swallowed a failed read or rewrite.
            bool isFilePresent = true;
            try
            {
                // A missing file, or a null path from GetFilePath, goes to the else branch and is
                // written from the template.
                if (CheckFilePath(GetFilePath(File)))
                {
                    string readData = string.Empty;
                    try
                    {
                        // The existing file is read completely into memory before it is judged.
                        FileStream fs = new FileStream(GetFilePath(File), FileMode.Open, FileAccess.Read);
                        StreamReader sr = new StreamReader(fs);
                        readData = sr.ReadToEnd();
                        sr.Close();
                        sr.Dispose();
                        // Taken together, the two tests mean the file is rewritten exactly when
                        // its text has no "</DataRoot>", which includes an empty file. Example: a
                        // file holding "<DataRoot><Note" is replaced by the template, and its old
                        // content is lost.
                        if (string.IsNullOrEmpty(readData) || !readData.Contains("</DataRoot>"))
                        {
                            if (!readData.Contains("</DataRoot>"))
                            {
                                // FileMode.Create truncates the existing file before the template
                                // is written.
                                FileStream fs1 = new FileStream(GetFilePath(File), FileMode.Create);
                                StreamWriter sw = new StreamWriter(fs1);
                                sw.Write(GetFileData(File));
                                sw.Close();
                                fs1.Close();
                                AddDirectorySecurity(GetFilePath(File));
                            }
                        }
                    }
                    catch { }
                    // Runs whether or not the file was rewritten and replaces all attributes with
                    // Normal, which clears ReadOnly and Hidden.
                    UpdateFilePermissions(GetFilePath(File), FileAttributes.Normal);
                }
                else
                {
                    // Errors here, such as a null path or a missing folder, reach the outer catch:
                    // they are logged, Common.HandleError is called, and the method returns false.
                    FileStream fs = new FileStream(GetFilePath(File), FileMode.Create);
                    StreamWriter sw = new StreamWriter(fs);
                    sw.Write(GetFileData(File));
                    sw.Close();
                    fs.Close();
                    AddDirectorySecurity(GetFilePath(File));

                }
                isFilePresent = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                isFilePresent = false;
                // Passes the exception and this instance to the shared error handler after
                // logging.
                Common.HandleError(ex, this);
            }
            return isFilePresent;
        }

        /// <summary>
        /// Method CheckFilePath
        /// </summary>
        /// <param name="Path"></param>
        /// <returns></returns>
        private bool CheckFilePath(String Path)
        {
            // File.Exists is false for null, empty or invalid paths and for directories, so such
            // paths are treated as missing files.
            if (File.Exists(Path))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Method UpdateFilePermissions
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="NewPermissions"></param>
        public void UpdateFilePermissions(string FileName, FileAttributes NewPermissions)
        {
            try
            {
                // Despite its name, this method sets file attributes and not access rules. Every
                // attribute is replaced by NewPermissions, a missing file is skipped, and errors
                // are only logged.
                if (CheckFilePath(FileName))
                {
                    File.SetAttributes(FileName, NewPermissions);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method GetFilePath
        /// </summary>
        /// <param name="FileType"></param>
        /// <returns></returns>
        private string GetFilePath(StrFileType FileType)
        {
            string strFilePath = null;
            switch (FileType)
            {
                case StrFileType.CalendarsFile:
                    strFilePath = CommonDataFunctions.CalendarsFile;
                    break;
                case StrFileType.EventAssignedUserFile:
                    strFilePath = CommonDataFunctions.EventsAssignedUserFile;
                    break;
                case StrFileType.EventsFile:
                    strFilePath = CommonDataFunctions.EventsFile;
                    break;
                case StrFileType.EventsEmailFile:
                    strFilePath = CommonDataFunctions.EventsEmailFile;
                    break;
                case StrFileType.EventTypesFile:
                    strFilePath = CommonDataFunctions.EventTypeFile;
                    break;
                case StrFileType.ListAssignedUserFile:
                    strFilePath = CommonDataFunctions.ListAssignedUserFile;
                    break;
                case StrFileType.ListItemFile:
                    strFilePath = CommonDataFunctions.ListItemFile;
                    break;
                case StrFileType.ListsEmailFile:
                    strFilePath = CommonDataFunctions.ListsEmailFile;
                    break;
                case StrFileType.NotesAssignedUserFile:
                    strFilePath = CommonDataFunctions.NotesAssignedUserFile;
                    break;
                case StrFileType.NotesEmailFile:
                    strFilePath = CommonDataFunctions.NotesEmailFile;
                    break;
                case StrFileType.NotesFile:
                    strFilePath = CommonDataFunctions.NotesFile;
                    break;
                case StrFileType.ProviderSettingsFile:
                    strFilePath = CommonDataFunctions.ProviderSettingsFile;
                    break;
                case StrFileType.ToDoListFile:
                    strFilePath = CommonDataFunctions.ListFile;
                    break;
                case StrFileType.UsersFile:
                    strFilePath = CommonDataFunctions.UsersFile;
                    break;
                case StrFileType.UsersEmailFile:
                    strFilePath = CommonDataFunctions.UsersEmailFile;
                    break;
                case StrFileType.DeletedEventsFile:
                    strFilePath = CommonDataFunctions.DeletedEventsFile;
                    break;
                case StrFileType.RecentCacheFile:
                    strFilePath = CommonDataFunctions.RecentCacheFile;
                    break;
            }
            return strFilePath;
        }
      


        /// <summary>
        /// Method CheckIfSmartletResourceExists
        /// </summary>

        public void CheckIfSmartletResourceExists(System.Reflection.Assembly myAssem)
        {
          
                // For each target under strSmartLetNotesPath, 14 in all (two libraries, four XAML
                // files and eight images), a missing file is extracted from the named manifest
                // resource of myAssem. Existing files are never overwritten, and a resource the
                // assembly lacks (null stream) is skipped. There is no try/catch, so errors reach
                // the caller.
                Stream FileResource = null;
                string ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\ExternalNotesLibrary.dll";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.ExternalNotesLibrary.dll");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourcesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\ExternalNotesListLibrary.dll";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.ExternalNotesListLibrary.dll");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourcesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                // The XAML targets are filled from resources stored with a .txt extension and
                // written out under the .xaml name.
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\ExternalAudioNoteSmartlet.xaml";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.ExternalAudioNoteSmartlet.txt");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourcesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\ExternalListSmartlet.xaml";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.ExternalListSmartlet.txt");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourcesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\ExternalNoteSmartlet.xaml";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.ExternalNoteSmartlet.txt");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourcesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\ExternalVideoNoteSmartlet.xaml";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.ExternalVideoNoteSmartlet.txt");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourcesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }

                #region For Smartlet Images

                // Images use the separate CreateExternalResourceImagesForSmartlet helper, and
                // their target paths include a SmartletResources\Images subfolder.
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\backward_sign.png";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.SmartletResources.Images.backward_sign.png");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourceImagesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\button_background.png";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.SmartletResources.Images.button_background.png");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourceImagesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\forward_sign.png";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.SmartletResources.Images.forward_sign.png");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourceImagesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\pause_sign.png";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.SmartletResources.Images.pause_sign.png");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourceImagesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\play_sign.png";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.SmartletResources.Images.play_sign.png");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourceImagesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\stop.png";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.SmartletResources.Images.stop.png");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourceImagesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\UpArrow.png";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.SmartletResources.Images.UpArrow.png");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourceImagesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }
                //List Smartlet image
                ExternalResourcePath = CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\draggingLines.png";
                if (!File.Exists(ExternalResourcePath))
                {
                    FileResource = myAssem.GetManifestResourceStream("BelreRioNotes.Resources.Notes.SmartletResources.Images.draggingLines.png");
                    if (FileResource != null)
                    {
                        CommonDataFunctions.CreateExternalResourceImagesForSmartlet(FileResource, ExternalResourcePath);
                    }
                }

                #endregion

            
        }

        /// <summary>
        /// AddFileWatcherOnRemovalOfSmartlet
        /// </summary>

        public void AddFileWatcherOnRemovalOfSmartlet()
        {
            // Creates the folder first, so the watcher can be attached on a first run. There is no
            // try/catch, so errors reach the caller.
            if (!Directory.Exists(CommonDataFunctions.strSmartLetPath))
            {
                Directory.CreateDirectory(CommonDataFunctions.strSmartLetPath);
            }

            if (Directory.Exists(CommonDataFunctions.strSmartLetPath))
            {
                FileSystemWatcher filewatcher = new FileSystemWatcher();
                filewatcher = new FileSystemWatcher(CommonDataFunctions.strSmartLetPath.ToLower());
                filewatcher.IncludeSubdirectories = true;
                filewatcher.EnableRaisingEvents = true;
                // Every deletion under the smartlet folder, including subfolders, goes to
                // chkXmlSmartLetRemoveFiles_Deleted, which filters by path.
                filewatcher.Deleted += new FileSystemEventHandler(chkXmlSmartLetRemoveFiles_Deleted);
            }
        }

        /// <summary>
        /// ChangeNotesStateAfterSmartLetRemoval
        /// </summary>
        /// <param name="FileToDelete"></param>
        private void ChangeNotesStateAfterSmartLetRemoval(string FileToDelete)
        {
            // Records the deleted path in a shared static field on Common before parsing it.
            Common.FilePathofToDeleteFromSmartCenter = FileToDelete;
            string NoteId = string.Empty;
            string strNoteType = string.Empty;

            if (!string.IsNullOrEmpty(FileToDelete))
            {
                // The id is the text after the last underscore with ".smartlet" removed. Example:
                // "...\Note_42.smartlet" gives "42.smartlet" and then "42". With no underscore,
                // LastIndexOf gives -1, so the whole path is used. The Replace is case-sensitive,
                // so ".Smartlet" would remain.
                NoteId = FileToDelete.Substring(FileToDelete.LastIndexOf("_") + 1);
                NoteId = NoteId.Replace(".smartlet", "");

                // The type is taken from the whole lower-cased path, folder names included, and
                // "list" is tested first, so a path containing both words gives "List". If neither
                // appears, the type stays empty.
                if (FileToDelete.ToLowerInvariant().Contains("list"))
                {
                    strNoteType = "List";
                }
                else if (FileToDelete.ToLowerInvariant().Contains("note"))
                {
                    strNoteType = "Note";
                }
                if (ChangeAppAfterSmartletDeletion != null)
                {
                    ChangeAppAfterSmartletDeletion(NoteId, strNoteType);
                }
            }
            else
            {
                ExceptionLogger.AppendToLog("chkXmlSmartLetLaunchFiles_Created null");
            }
        }


        /// <summary>
        /// CheckIfNeededToCreateNewSmartLet
        /// </summary>
        /// <param name="SmartLetFilePath"></param>
        /// <returns></returns>
        public bool CheckIfNeededToCreateNewSmartLet(string SmartLetFilePath, string NoteState)
        {
            // Returns true when the smartlet's category no longer matches the note's state. A null
            // document, or an empty Category, returns false.
            XmlDocument doc = objCommon.LoadXMLFile(SmartLetFilePath);
            bool boolUpdateSmartLet = false;
            if (doc != null)
            {
                string strCategory = string.Empty;
                // Reads the first Category element anywhere under the root. If there is none,
                // Item(0) is null and NullReferenceException reaches the caller.
                strCategory = doc.DocumentElement.GetElementsByTagName("Category").Item(0).InnerXml;
                if (!string.IsNullOrEmpty(strCategory))
                {
                    // Maps photo to "Snap" and stationery to "Ink" so they can be compared with
                    // NoteState values. Example: Category "Photo" with NoteState "snap" gives
                    // false, while NoteState "Ink" gives true.
                    if (strCategory.ToLowerInvariant() == "photo")
                    {
                        strCategory = "Snap";
                    }
                    else if (strCategory.ToLowerInvariant() == "stationery")
                    {
                        strCategory = "Ink";
                    }
                    // Compared after lower-casing both sides; a null NoteState throws.
                    if (NoteState.ToLowerInvariant() == strCategory.ToLowerInvariant())
                    {
                        boolUpdateSmartLet = false;
                    }
                    else
                    {
                        boolUpdateSmartLet = true;
                    }
                }

            }
            return boolUpdateSmartLet;


        }


        /// <summary>
        /// UpdateImageInXML
        /// </summary>
        /// <param name="strImageResourcePath"></param>
        /// <param name="SmartLetXMLPath"></param>

        public void UpdateImageInXML(string strImageResourcePath, string SmartLetXMLPath)
        {
            XmlDocument doc = objCommon.LoadXMLFile(SmartLetXMLPath);
           
                // Sets the first NoteStrokeImage element, found anywhere in the document, and
                // saves the file in place. InnerXml parses the value as markup, so a path
                // containing "&" or "<" would throw XmlException. A null document or a missing
                // element throws NullReferenceException.
                doc.DocumentElement.GetElementsByTagName("NoteStrokeImage").Item(0).InnerXml = strImageResourcePath;
                doc.Save(SmartLetXMLPath);

            
        }
        /// <summary>
        /// chkXmlFiles_Deleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkXmlFiles_Deleted(object sender, FileSystemEventArgs e)
        {
            // e.Name is relative to the watched data root, which is what the name tests in
            // CheckFileDeletion expect.
            CheckFileDeletion(e.Name);
        }

     

        /// <summary>
        /// chkXmlSmartLetLaunchFiles_Created
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void chkXmlSmartLetLaunchFiles_Created(object sender, FileSystemEventArgs e)
        {
            try
            {

                // Fires as soon as a file appears in the launch folder. Any exception from
                // LaunchNotes, such as a missing XML element, is logged here and not rethrown.
                Common.FilePathofToLaunchFromSmartCenter = e.FullPath;
                LaunchNotes(Common.FilePathofToLaunchFromSmartCenter);

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// chkUserXmlFiles_Deleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkUserXmlFiles_Deleted(object sender, FileSystemEventArgs e)
        {
            // Uses the same checks, retry counter and throttles as data-file deletions; here names
            // are relative to UsersFileXmlPath.
            CheckFileDeletion(e.Name);
        }


        /// <summary>
        /// chkUserXmlFiles_Renamed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkUserXmlFiles_Renamed(object sender, RenamedEventArgs e)
        {
            // Both checks run before the name test, so missing files are re-created for any
            // rename. Unlike CheckFileDeletion this path has no 10-second throttle and no retry.
            bool isDataFilesPresent = CheckAllDataFiles();
            bool isUsersFilesPresent = CheckUserDataFile();
            if (DataRestored != null && e.OldName.ToLower() == "xml\\users.xml")
            {
                if (isDataFilesPresent)
                {
                    if (isUsersFilesPresent)
                    {
                        DataRestored();
                    }
                }
            }
        }

        /// <summary>
        /// chkXmlFiles_Renamed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkXmlFiles_Renamed(object sender, RenamedEventArgs e)
        {
            // A rename away from the notes file leaves that name empty, so CheckAllDataFiles,
            // which runs first, writes a new notes file from the template in Notes mode before
            // DataRestored is raised.
            bool isUsersFilesPresent = CheckUserDataFile();
            bool isDataFilesPresent = CheckAllDataFiles();

            if (DataRestored != null && e.OldName.ToLower() == "xml\\notes.xml")
            {
                if (isDataFilesPresent)
                {
                    if (isUsersFilesPresent)
                    {
                        DataRestored();
                    }
                }
            }

        }



        /// <summary>
        /// chkXmlSmartLetRemoveFiles_Deleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkXmlSmartLetRemoveFiles_Deleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Skipped while Common.IsSmartLetFileDeletedFromApp is true, so such deletions
                // raise no event.
                if (!Common.IsSmartLetFileDeletedFromApp)
                {

                    Common.FilePathofToDeleteFromSmartCenter = e.FullPath;
                    // The full path is matched case-insensitively. It must contain "list" or
                    // "note" and also ".smartlet" somewhere, folder names included.
                    if (Common.FilePathofToDeleteFromSmartCenter.ToLowerInvariant().Contains("list") || Common.FilePathofToDeleteFromSmartCenter.ToLowerInvariant().Contains("note"))
                    {
                        if (Common.FilePathofToDeleteFromSmartCenter.ToLowerInvariant().Contains(".smartlet"))
                        {
                            ChangeNotesStateAfterSmartLetRemoval(Common.FilePathofToDeleteFromSmartCenter);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the parsing or from the event's subscribers are logged and not
                // rethrown.
                ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
