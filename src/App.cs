/*
 * Startup loads the string resource dictionaries, has RestoreData check the notes and calendar
 * data files and then fills the events cache; any exception in these steps is logged and startup
 * goes on.
 */
using System;
using System.Windows;
using BelreRio.Classes;
using BelreRio.CommonControl;
using BelreRio.CommonControls;
using LorvoVan.Common;

namespace BelreRioCalendar
{
    public partial class App : Application
    {
        public App() : base()
        {
           
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                StringResourceLoader.LoadResourceDictionaries();
                // Only the notes instance also checks the user data file, and it does so before
                // checking its data files.
                RestoreData.GetInstance(RestoreData.fileFilter.Notes).CheckUserDataFile();
                RestoreData.GetInstance(RestoreData.fileFilter.Notes).CheckAllDataFiles();
                RestoreData.GetInstance(RestoreData.fileFilter.Calendar).CheckAllDataFiles();
                EventsCache.Instance.InitializeEventsCache();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
    }   
}
