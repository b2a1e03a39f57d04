using System;
using System.Collections.Generic;
using BelreRio.DAL.User;
using LorvoVan.Common;

namespace LorvoVan.BLL
{
    public class ProviderSettingsClass
    {
        UserInteraction objUser = UserInteraction.Instance;

        public List<ProviderSettingsObject> GetProviderSettings()
        {
            try
            {
                return objUser.GetProviderSettings();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        public bool UpdateProviderSetting(int Id, bool IsSynchEnable)
        {
            try
            {
                return objUser.UpdateProviderSetting(Id, IsSynchEnable);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }
    }
}
