/*
 * Holds one provider's settings: a numeric id, a name, an SMTP setting kept as a single string,
 * and flags for use with email settings, the internet calendar and sync, plus flags for
 * authentication, default and enabled state.
 */
namespace LorvoVan.BLL
{
    public class ProviderSettingsObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProviderSettingsObject()
        {
            _providerId = 0;
            _providerName = string.Empty;
            // Only the id and the strings are set here. The constructor leaves all six flags
            // false, so a new provider is neither enabled nor the default.
            _providerSMTPSetting = string.Empty;
        }

        #region Public parameters
        public int ProviderId { get { return _providerId; } set { _providerId = value; } }
        public string ProviderName { get { return _providerName; } set { _providerName = value; } }
        public string ProviderSMTPSetting { get { return _providerSMTPSetting; } set { _providerSMTPSetting = value; } }
        public bool UseForEmailSetting { get { return _useForEmailSetting; } set { _useForEmailSetting = value; } }
        public bool UseForIntCal { get { return _useForIntCal; } set { _useForIntCal = value; } }
        public bool RequireAuthenication { get { return _requireAuthenication; } set { _requireAuthenication = value; } }
        /// <summary>
        /// Nothing here keeps IsDefault unique, so several instances can all carry it as true.
        /// </summary>
        public bool IsDefault { get { return _isDefault; } set { _isDefault = value; } }
        public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; } }
        public bool IsSynchUse { get { return _isSynchUse; } set { _isSynchUse = value; } }

        #endregion

        #region Private paremeters
        private int _providerId;
        private string _providerName;
        private string _providerSMTPSetting;
        private bool _useForEmailSetting;
        private bool _useForIntCal;
        private bool _requireAuthenication;
        private bool _isDefault;
        private bool _isEnabled;
        private bool _isSynchUse;

        #endregion
    }
}
