/*
 * Passes provider-setting reads and updates through to the UserInteraction instance. Any exception
 * is logged and turned into a null list or a false result.
 */
using System;
using System.Collections.Generic;
using BelreRio.DAL.User;
using LorvoVan.Common;

namespace LorvoVan.BLL
{
    public class ProviderSettingsClass
    {
        /// <summary>
        /// Taken once per object from UserInteraction.Instance.
        /// </summary>
        UserInteraction objUserInteraction = UserInteraction.Instance;

        public List<ProviderSettingsObject> GetProviderSettings()
        {
            try
            {
                return objUserInteraction.GetProviderSettings();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // Callers get null on failure, so they must check for it before iterating.
                return null;
            }
        }

        public bool UpdateProviderSetting(int Id, bool IsSynchEnable)
        {
            try
            {
                return objUserInteraction.UpdateProviderSetting(Id, IsSynchEnable);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // False can mean either that the update returned false or that an exception was
                // logged.
                return false;
            }
        }
    }
}
