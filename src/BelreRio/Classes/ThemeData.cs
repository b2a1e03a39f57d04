/*
 * Watches the theme data folder and, when a file there is created or changed, rereads Theme.xml
 * and raises ThemeChanged with the BackgroundPicture path. A blank path is sent as an empty
 * string. The watcher is set up in the constructor, but ApplyTheme is not called there, so
 * subscribers only hear of later file events or of their own ApplyTheme calls. Errors while
 * setting up the watcher or reading the file are logged, not thrown.
 */
using System;
using System.IO;
using System.Xml;
using BelreRio.DAL.Common;
using LorvoVan.Common;

namespace BelreRio.Classes
{
    public class ThemeData
    {
        // delegate and event for handling the ThemeChange
        public delegate void ThemeChangeHandler(string strThemeDataPath);
        public event ThemeChangeHandler ThemeChanged;
        CommonDataFunctions common = CommonDataFunctions.Instance;

        public ThemeData()
        {
            AddThemeWatcher();
        }

        public void AddThemeWatcher()
        {
            try
            {
                // The check is on strXMLPath, while the watcher watches strThemeDataPath in lower
                // case, including its subfolders.
                if (Directory.Exists(CommonDataFunctions.strXMLPath))
                {
                    FileSystemWatcher chkXmlThemesFiles = new FileSystemWatcher();
                    chkXmlThemesFiles = new FileSystemWatcher(CommonDataFunctions.strThemeDataPath.ToLower());
                    chkXmlThemesFiles.IncludeSubdirectories = true;
                    chkXmlThemesFiles.EnableRaisingEvents = true;
                    // Created and Changed both rerun ApplyTheme; renames and deletions raise
                    // nothing here.
                    chkXmlThemesFiles.Changed += new FileSystemEventHandler(chkXmlThemesFiles_Changed);
                    chkXmlThemesFiles.Created += new FileSystemEventHandler(chkXmlThemesFiles_Created);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// FileSystemWatcher raises this on a worker thread, so ThemeChanged subscribers run off
        /// the UI thread when the theme comes from a file event.
        /// </summary>
        void chkXmlThemesFiles_Created(object sender, FileSystemEventArgs e)
        {
            ApplyTheme();
        }

        void chkXmlThemesFiles_Changed(object sender, FileSystemEventArgs e)
        {
            ApplyTheme();
        }

        /// <summary>
        /// Nothing is raised when Theme.xml fails to load or has no BackgroundPicture tag; only the
        /// first such tag is read.
        /// </summary>
        public  void ApplyTheme()
        {

            try
            {
                string strPath;
                XmlDocument xmldoc = common.LoadXMLFile(CommonDataFunctions.strThemeDataPath + "\\Theme.xml");
                if (xmldoc != null)
                {
                    XmlElement docElement = xmldoc.DocumentElement;
                    XmlElementEx xmldocEx = new XmlElementEx(docElement);
                    if (common.CheckTagExists("BackgroundPicture", xmldocEx))
                    {
                        strPath = xmldocEx.GetFirstElementByTagName("BackgroundPicture").InnerText;
                       
                        // A value with text is passed untrimmed, so " a.jpg" reaches subscribers
                        // with its leading space.
                        if (strPath.Trim() != string.Empty)
                        {
                            if (ThemeChanged != null)
                            {
                                ThemeChanged(strPath);
                            }
                        }

                        // A whitespace-only value such as "  " counts as blank and subscribers
                        // receive string.Empty instead.
                        if (strPath.Trim() == string.Empty)
                        {
                            if (ThemeChanged != null)
                            {
                                ThemeChanged(string.Empty);
                            }
                        }
                      
                       
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
