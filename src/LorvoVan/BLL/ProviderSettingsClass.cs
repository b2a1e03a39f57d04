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
                List<ProviderSettingsObject> list = new List<ProviderSettingsObject>();
                list = objUser.GetProviderSettings();
                return list;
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
                bool IsSave = objUser.UpdateProviderSetting(Id, IsSynchEnable);
                return IsSave;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }
    }
}
