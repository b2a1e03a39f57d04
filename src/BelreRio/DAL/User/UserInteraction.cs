/*
 * Stores and retrieves provider settings, per-user profile and mail settings, and per-user saved
 * email addresses, each kept in its own XML file named by CommonDataFunctions. Every public method
 * loads its file fresh through the shared CommonDataFunctions helper and finds elements under the
 * DataRoot root, usually a User element matched by its Id attribute. It then reads or edits that
 * element in memory, and for writes saves the whole document back to the same path. No document is
 * kept between calls, so each call sees exactly what the previous call saved. Exceptions are
 * caught inside each method, handed to ExceptionLogger.AppendToLog, and turned into a null or
 * false result rather than thrown.
 */
#region Directives
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Media;
using System.Windows;
using BelreRio.DAL.Common;
using BelreRio.Objects;
using LorvoVan.BLL;
#endregion

namespace BelreRio.DAL.User
{
    /// <summary>
    /// Single shared instance whose only state is the helper reference; all persistent data lives
    /// in the XML files, so methods can be called in any order and each one works from the file's
    /// current contents.
    /// </summary>
    public class UserInteraction
    {
        #region Private Members

        /// <summary>
        /// Taken from CommonDataFunctions.Instance when the single instance is built; every file
        /// load, tag-existence check and pen-size conversion below goes through this reference.
        /// </summary>
        CommonDataFunctions common = CommonDataFunctions.Instance;
        /// <summary>
        /// Built during type initialization and never replaced, so Instance hands out this same
        /// object on every access.
        /// </summary>
        private static readonly UserInteraction userInteraction = new UserInteraction();

        /// <summary>
        /// Private so outside code cannot create a second instance; Instance is the only way in.
        /// </summary>
        private UserInteraction()
        {
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Returns the one object created in the static field; no lazy creation or locking happens
        /// here.
        /// </summary>
        public static UserInteraction Instance
        {
            get
            {
                return userInteraction;
            }
        }      

        /// <summary>
        /// This method reads the provider settings file and returns collection of 'ProviderSettingsObject'
        /// </summary>
        /// <returns></returns>
        public List<ProviderSettingsObject> GetProviderSettings()
        {
            // Any exception, such as an Id that is not a number or a flag that is not a boolean,
            // is logged and turns the whole result into null, so one bad Provider element discards
            // every provider.
            try
            {
                // A null document from the loader is passed on to the caller as a null list.
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.ProviderSettingsFile);
                if (xmlDoc == null)
                {
                    return null;
                }

                XmlElement Root = xmlDoc.DocumentElement;
                // The path starts with '/', so it only matches Provider elements sitting directly
                // under a root element named DataRoot; any other layout yields an empty list and
                // the method returns null below.
                XmlNodeList xmlNodeList = Root.SelectNodes("/DataRoot/Provider");

                if (xmlNodeList != null && xmlNodeList.Count > 0)
                {
                    List<ProviderSettingsObject> ProviderSettingsCollection = new List<ProviderSettingsObject>();
                    // Providers are added in document order, so the list order follows the order
                    // of elements in the file.
                    for (int i = 0; i < xmlNodeList.Count; i++)
                    {
                        ProviderSettingsObject ProviderSettingsObj = new ProviderSettingsObject();
                        XmlElement xmlElement = (XmlElement)xmlNodeList.Item(i);

                        // GetAttribute returns an empty string for a missing attribute, and
                        // Convert.ToInt32("") throws FormatException, so every Provider element
                        // must carry an Id or the whole read fails.
                        ProviderSettingsObj.ProviderId = Convert.ToInt32(xmlElement.GetAttribute("Id"));
                        ProviderSettingsObj.ProviderName = xmlElement.GetAttribute("Name");
                        ProviderSettingsObj.ProviderSMTPSetting = xmlElement.GetAttribute("SMTPProvider");
                        // The attribute read here is spelled UserForEmailSetting.
                        // Convert.ToBoolean accepts "True" or "false" in any letter case, but
                        // throws on "1", "yes" or an empty value, which again ends the read with
                        // null.
                        ProviderSettingsObj.UseForEmailSetting = Convert.ToBoolean(xmlElement.GetAttribute("UserForEmailSetting"));
                        ProviderSettingsObj.UseForIntCal = Convert.ToBoolean(xmlElement.GetAttribute("UseForIntCal"));
                        ProviderSettingsObj.RequireAuthenication = Convert.ToBoolean(xmlElement.GetAttribute("RequireAuthenication"));
                        ProviderSettingsObj.IsDefault = Convert.ToBoolean(xmlElement.GetAttribute("IsDefault"));
                        ProviderSettingsObj.IsEnabled = Convert.ToBoolean(xmlElement.GetAttribute("IsEnabled"));
                        ProviderSettingsObj.IsSynchUse = Convert.ToBoolean(xmlElement.GetAttribute("IsSynchUse"));

                        ProviderSettingsCollection.Add(ProviderSettingsObj);
                    }

                    return ProviderSettingsCollection;
                }

                // No matching Provider elements gives null rather than an empty list, so callers
                // must check for null.
                return null;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// This method updates the IsSynchUse value of the provider settings file by ProviderId
        /// </summary>
        /// <param name="ProviderId"></param>
        /// <param name="IsSynchEnable"></param>
        /// <returns></returns>
        public bool UpdateProviderSetting(int ProviderId, bool IsSynchEnable)
        {
            XmlDocument xmlDoc;

            // Failures anywhere before Save leave the file on disk untouched and return false.
            try
            {
                // The result is used without a null test; a null document makes the
                // DocumentElement access throw, which the catch turns into false.
                xmlDoc = common.LoadXMLFile(CommonDataFunctions.ProviderSettingsFile);

                XmlElement Root = xmlDoc.DocumentElement;
                // Walks every direct child of the root, not just Provider elements. A non-element
                // child such as a comment makes the 'as' cast yield null, and the GetAttribute
                // call then throws, so nothing is saved.
                foreach (XmlNode xmlNode in Root)
                {
                    XmlElement xmlElement = xmlNode as XmlElement;
                    XmlElementEx xmlElementEx = new XmlElementEx(xmlElement);

                    // Makes the flag exclusive: the matching provider gets the requested value and
                    // every other provider is forced to False. For example, with Ids 1, 2 and 3,
                    // calling (2, true) stores False, True, False, and calling (2, false) clears
                    // all three.
                    if (Convert.ToInt32(xmlElement.GetAttribute("Id")) == ProviderId)
                    {
                        // bool.ToString writes "True" or "False", which Convert.ToBoolean in
                        // GetProviderSettings reads back.
                        xmlElement.SetAttribute("IsSynchUse", IsSynchEnable.ToString());
                    }
                    else
                    {
                        xmlElement.SetAttribute("IsSynchUse", false.ToString());
                    }
                }

                // Saved once, after every element has been rewritten, so the file never holds a
                // half-updated set of flags.
                xmlDoc.Save(CommonDataFunctions.ProviderSettingsFile);

                return true;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// This method adds the User
        /// </summary>
        public bool AddUser(UserObject objUser)
        {
            XmlDocument xmlDoc;
            XmlElement xmlElem, xmlRootElement;
            XmlAttribute attrId;

            // Any exception while building or saving the element is logged and reported as false;
            // the file is only written by the Save below.
            try
            {
                // Loads the users file; a null document or a null user makes the method return
                // false without writing anything.
                xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                if (xmlDoc != null && objUser != null)
                {
                    xmlRootElement = xmlDoc.DocumentElement;
                    // No check is made for an existing User with the same Id, so two calls with
                    // one Id create two elements. The XPath lookups elsewhere then always find the
                    // first in document order.
                    xmlElem = xmlDoc.CreateElement("User");

                    attrId = xmlDoc.CreateAttribute("Id");
                    // The Id string is written exactly as given; lookups elsewhere build the path
                    // from an int, so an Id like "07" would never be found by UserId 7.
                    attrId.Value = objUser.Id;
                    xmlElem.SetAttributeNode(attrId);
                    // A null icon is stored as an empty element, which GetUserDetails reads back
                    // as a null Icon. Otherwise the icon's ToString text is stored and later fed
                    // to ImageSourceConverter, so it only round-trips if that text is something
                    // the converter accepts, such as an image URI.
                    string userIcon = objUser.Icon == null ? string.Empty : objUser.Icon.ToString();

                    // Setting InnerXml parses this string into child elements. Only the name and
                    // email pass through ModifyString; the colour, size, webcam and icon values
                    // are inserted as they are. Text in them that forms markup therefore changes
                    // the parsed structure, and malformed markup throws, which becomes false. No
                    // UserFont element is written, so GetUserDetails falls back to Arial until
                    // SaveUserNoteColorSettings adds one. UserEmail is written here but not read
                    // back by GetUserDetails.
                    xmlElem.InnerXml = "<IsSelected>" + objUser.IsSelected.ToString() + "</IsSelected><UserName>" + CommonDataFunctions.ModifyString(objUser.Name) + "</UserName><UserpenBrushColor>" + objUser.PenBrushColor +
                                       "</UserpenBrushColor><UserPenSize>" + objUser.PenSize + "</UserPenSize><UserNoteBackgroundColor>" + objUser.NoteBackground + "</UserNoteBackgroundColor><UserEmail>" + CommonDataFunctions.ModifyString(objUser.Email) +
                                       "</UserEmail><DefaultWebCam>" + objUser.DefaultWebCam + "</DefaultWebCam><IsFamily>" + objUser.IsFamily.ToString() + "</IsFamily><UserIconImage>" + userIcon + "</UserIconImage>";

                    // Appended as the last child of the root, then the whole document is saved
                    // over the users file.
                    xmlRootElement.AppendChild(xmlElem);
                    xmlDoc.Save(CommonDataFunctions.UsersFile);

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
        /// It Gets the user details  
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public UserObject GetUserDetails(int UserId)
        {
            // Any exception, including a flag whose text is not a boolean or an icon the converter
            // rejects, is logged and returns null. That null looks the same to callers as an
            // unknown user.
            try
            {
                // A null document returns null before any lookup.
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                if (xmlDoc == null)
                {
                    return null;
                }

                XmlElement Root = xmlDoc.DocumentElement;
                // The Id is compared as text: UserId 7 builds /DataRoot/User[@Id='7'], which does
                // not match an element stored with Id "07". With duplicate Ids the first element
                // in document order wins.
                Root = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']");
                XmlElementEx xmlElementEx = new XmlElementEx(Root);

                // Created before the existence check and simply discarded when no user matches.
                UserObject objUser = new UserObject();
                if (Root != null)
                {

                    objUser.Id = Root.GetAttribute("Id");
                    // Each field follows the same pattern: a missing element gives a fixed
                    // default, and a present element gives its text. An empty IsSelected or
                    // IsFamily counts as false, but any other non-boolean text throws.
                    // XmlElement.InnerText is an empty string rather than null for an empty
                    // element, so an empty string field comes back as "".
                    objUser.IsSelected = (common.CheckTagExists("IsSelected", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("IsSelected").InnerText != null) && (xmlElementEx.GetFirstElementByTagName("IsSelected").InnerText != "") ? Convert.ToBoolean(xmlElementEx.GetFirstElementByTagName("IsSelected").InnerText) : false) : false);
                    objUser.Name = (common.CheckTagExists("UserName", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("UserName").InnerText) != null ? xmlElementEx.GetFirstElementByTagName("UserName").InnerText : string.Empty) : string.Empty);
                    objUser.PenBrushColor = (common.CheckTagExists("UserpenBrushColor", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("UserpenBrushColor").InnerText) != null ? xmlElementEx.GetFirstElementByTagName("UserpenBrushColor").InnerText : string.Empty) : string.Empty);
                    // A missing UserPenSize gives 10; present text, even empty, is handed to
                    // ConvertStringToPosition for conversion.
                    objUser.PenSize = (common.CheckTagExists("UserPenSize", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("UserPenSize").InnerText) != null ? common.ConvertStringToPosition(xmlElementEx.GetFirstElementByTagName("UserPenSize").InnerText) : 10d) : 10d);
                    // A missing UserFont falls back to "Arial", which is what users created by
                    // AddUser get, since AddUser writes no UserFont element.
                    objUser.FontFamily = (common.CheckTagExists("UserFont", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("UserFont").InnerText) != null ? xmlElementEx.GetFirstElementByTagName("UserFont").InnerText : "Arial") : "Arial");
                    objUser.NoteBackground = (common.CheckTagExists("UserNoteBackgroundColor", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("UserNoteBackgroundColor").InnerText) != null ? xmlElementEx.GetFirstElementByTagName("UserNoteBackgroundColor").InnerText : string.Empty) : string.Empty);
                    objUser.DefaultWebCam = (common.CheckTagExists("DefaultWebCam", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("DefaultWebCam").InnerText) != null ? xmlElementEx.GetFirstElementByTagName("DefaultWebCam").InnerText : string.Empty) : string.Empty);
                    objUser.IsFamily = (common.CheckTagExists("IsFamily", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("IsFamily").InnerText) != null && (xmlElementEx.GetFirstElementByTagName("IsFamily").InnerText != "") ? Convert.ToBoolean(xmlElementEx.GetFirstElementByTagName("IsFamily").InnerText) : false) : false);
                    // Calendar fields are read only when a CalendarSettings element is present;
                    // otherwise the three calendar strings are cleared in the else branch.
                    if (common.CheckTagExists("CalendarSettings", xmlElementEx))
                    {
                        // The path starts with '/', so it is evaluated from the document root
                        // rather than from Root. It resolves to the CalendarSettings child of the
                        // first User with this Id.
                        XmlElement CalendarSettings = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']/CalendarSettings");

                        // Defaults to false; a missing attribute comes back from GetAttribute as
                        // an empty string, which fails the test below and keeps the default.
                        objUser.IsSameAsInternetCalendar = false;

                        if (CalendarSettings.GetAttribute("isSameAsCal") != null && CalendarSettings.GetAttribute("isSameAsCal") != string.Empty)
                        {
                            objUser.IsSameAsInternetCalendar = Convert.ToBoolean(CalendarSettings.GetAttribute("isSameAsCal"));
                        }

                        objUser.InternetCalendar = (common.CheckTagExists("Calendar", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("Calendar").InnerText) != null && (xmlElementEx.GetFirstElementByTagName("Calendar").InnerText != String.Empty) ? xmlElementEx.GetFirstElementByTagName("Calendar").InnerText : string.Empty) : string.Empty);
                        objUser.InternetCalUserName = (common.CheckTagExists("CalendarUserName", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("CalendarUserName").InnerText) != null && (xmlElementEx.GetFirstElementByTagName("CalendarUserName").InnerText != String.Empty) ? xmlElementEx.GetFirstElementByTagName("CalendarUserName").InnerText : string.Empty) : string.Empty);
                        objUser.InternetCalPassword = (common.CheckTagExists("CalendarPassword", xmlElementEx) ? ((xmlElementEx.GetFirstElementByTagName("CalendarPassword").InnerText) != null && (xmlElementEx.GetFirstElementByTagName("CalendarPassword").InnerText != String.Empty) ? xmlElementEx.GetFirstElementByTagName("CalendarPassword").InnerText : string.Empty) : string.Empty);
                        // The stored password text, empty or not, is passed through UnprotectData
                        // before being kept on the object; SaveUserEmailSettings applies
                        // ProtectData on the write side of the notes password.
                        objUser.InternetCalPassword = CommonDataFunctions.UnprotectData(objUser.InternetCalPassword);
                    }
                    else
                    {
                        // Without CalendarSettings the calendar address and credentials are set to
                        // empty strings.
                        objUser.InternetCalendar = string.Empty;
                        objUser.InternetCalPassword = string.Empty;
                        objUser.InternetCalUserName = string.Empty;
                    }

                    // EmailSettings  
                    XmlElement EmailSettings = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']/EmailSettings");
                    // When EmailSettings is missing, or present with no children, none of the mail
                    // fields are assigned here. They keep whatever the new UserObject already
                    // held, and are reset to empty only when EmailSettings has children but lacks
                    // one of the two kinds.
                    if (EmailSettings != null)
                    {
                        XmlNodeList xmlChild = EmailSettings.ChildNodes;
                        if (xmlChild != null && xmlChild.Count > 0)
                        {
                            // The two flags make only the first EmailSettingsForCalendar and the
                            // first EmailSettingsForNotes count; later duplicates are skipped.
                            bool isCalendarSettingFound = false;
                            bool isNoteSettingFound = false;
                            for (int i = 0; i < xmlChild.Count; i++)
                            {
                                // Every child is cast directly to XmlElement, so a non-element
                                // child such as a comment throws InvalidCastException and the
                                // whole read returns null.
                                XmlElement xmlElement = (XmlElement)xmlChild.Item(i);
                                XmlElementEx xmlElementExChild = new XmlElementEx(xmlElement);

                                if (xmlElement.Name == "EmailSettingsForCalendar")
                                {
                                    if (isCalendarSettingFound == false)
                                    {
                                        isCalendarSettingFound = true;
                                        objUser.CalendarUserNameforMail = (common.CheckTagExists("UserName", xmlElementExChild) ? ((xmlElementExChild.GetFirstElementByTagName("UserName").InnerText) != null && (xmlElementExChild.GetFirstElementByTagName("UserName").InnerText != String.Empty) ? xmlElementExChild.GetFirstElementByTagName("UserName").InnerText : string.Empty) : string.Empty);
                                        objUser.CalendarUserPassword = (common.CheckTagExists("Password", xmlElementExChild) ? ((xmlElementExChild.GetFirstElementByTagName("Password").InnerText) != null && (xmlElementExChild.GetFirstElementByTagName("Password").InnerText != String.Empty) ? xmlElementExChild.GetFirstElementByTagName("Password").InnerText : string.Empty) : string.Empty);
                                        objUser.CalendarProvider = (common.CheckTagExists("Provider", xmlElementExChild) ? ((xmlElementExChild.GetFirstElementByTagName("Provider").InnerText) != null && (xmlElementExChild.GetFirstElementByTagName("Provider").InnerText != String.Empty) ? xmlElementExChild.GetFirstElementByTagName("Provider").InnerText : string.Empty) : string.Empty);
                                        objUser.CalendarPort = (common.CheckTagExists("Port", xmlElementExChild) ? ((xmlElementExChild.GetFirstElementByTagName("Port").InnerText) != null && (xmlElementExChild.GetFirstElementByTagName("Port").InnerText != String.Empty) ? xmlElementExChild.GetFirstElementByTagName("Port").InnerText : string.Empty) : string.Empty);

                                        // The calendar mail setting defaults to enabled when the
                                        // isCalSettingEnable attribute is absent or empty; only an
                                        // explicit "False" turns it off.
                                        objUser.IsCalEmailSettingEnable = true;

                                        if (xmlElement.GetAttribute("isCalSettingEnable") != null && xmlElement.GetAttribute("isCalSettingEnable") != string.Empty)
                                        {
                                            objUser.IsCalEmailSettingEnable = Convert.ToBoolean(xmlElement.GetAttribute("isCalSettingEnable"));
                                        }

                                        // SSL for the calendar mail account also defaults to true
                                        // when the isCalSSLEnable attribute is absent.
                                        objUser.IsCalSSLEnable = true;

                                        if (xmlElement.GetAttribute("isCalSSLEnable") != null && xmlElement.GetAttribute("isCalSSLEnable") != string.Empty)
                                        {
                                            objUser.IsCalSSLEnable = Convert.ToBoolean(xmlElement.GetAttribute("isCalSSLEnable"));
                                        }

                                        // The password is unprotected after all four values are
                                        // read, so the object holds the unprotected form.
                                        objUser.CalendarUserPassword = CommonDataFunctions.UnprotectData(objUser.CalendarUserPassword);
                                    }
                                }
                                if (xmlElement.Name == "EmailSettingsForNotes")
                                {
                                    if (isNoteSettingFound == false)
                                    {
                                        isNoteSettingFound = true;
                                        objUser.UserNameForMail = (common.CheckTagExists("UserName", xmlElementExChild) ? ((xmlElementExChild.GetFirstElementByTagName("UserName").InnerText) != null && (xmlElementExChild.GetFirstElementByTagName("UserName").InnerText != String.Empty) ? xmlElementExChild.GetFirstElementByTagName("UserName").InnerText : string.Empty) : string.Empty);
                                        objUser.Password = (common.CheckTagExists("Password", xmlElementExChild) ? ((xmlElementExChild.GetFirstElementByTagName("Password").InnerText) != null && (xmlElementExChild.GetFirstElementByTagName("Password").InnerText != String.Empty) ? xmlElementExChild.GetFirstElementByTagName("Password").InnerText : string.Empty) : string.Empty);
                                        objUser.Provider = (common.CheckTagExists("Provider", xmlElementExChild) ? ((xmlElementExChild.GetFirstElementByTagName("Provider").InnerText) != null && (xmlElementExChild.GetFirstElementByTagName("Provider").InnerText != String.Empty) ? xmlElementExChild.GetFirstElementByTagName("Provider").InnerText : string.Empty) : string.Empty);
                                        objUser.Port = (common.CheckTagExists("Port", xmlElementExChild) ? ((xmlElementExChild.GetFirstElementByTagName("Port").InnerText) != null && (xmlElementExChild.GetFirstElementByTagName("Port").InnerText != String.Empty) ? xmlElementExChild.GetFirstElementByTagName("Port").InnerText : string.Empty) : string.Empty);

                                        // Unlike the enable and SSL flags, isSameAsCalendar
                                        // defaults to false when the attribute is missing.
                                        objUser.IsSameAsCalendarSetting = false;

                                        if (xmlElement.GetAttribute("isSameAsCalendar") != null && xmlElement.GetAttribute("isSameAsCalendar") != string.Empty)
                                        {
                                            objUser.IsSameAsCalendarSetting = Convert.ToBoolean(xmlElement.GetAttribute("isSameAsCalendar"));
                                        }

                                        // Written by SetEnableFieldForNotes. SaveUserEmailSettings
                                        // does not write it when it creates a notes element, so a
                                        // freshly created element reads as enabled here.
                                        objUser.IsNotesEmailSettingEnable = true;

                                        if (xmlElement.GetAttribute("isEmailSettingEnable") != null && xmlElement.GetAttribute("isEmailSettingEnable") != string.Empty)
                                        {
                                            objUser.IsNotesEmailSettingEnable = Convert.ToBoolean(xmlElement.GetAttribute("isEmailSettingEnable"));
                                        }

                                        // Written by SaveUserEmailSettings as isSSLEnable; it
                                        // defaults to true when the attribute is absent.
                                        objUser.IsSSLEnable = true;

                                        if (xmlElement.GetAttribute("isSSLEnable") != null && xmlElement.GetAttribute("isSSLEnable") != string.Empty)
                                        {
                                            objUser.IsSSLEnable = Convert.ToBoolean(xmlElement.GetAttribute("isSSLEnable"));
                                        }

                                        // The stored notes password is passed through
                                        // UnprotectData, pairing with the ProtectData call in
                                        // SaveUserEmailSettings.
                                        objUser.Password = CommonDataFunctions.UnprotectData(objUser.Password);
                                    }
                                }
                            }

                            // This also overrides the value read from CalendarSettings earlier.
                            // For example, isSameAsCal="True" with no EmailSettingsForCalendar
                            // child ends with IsSameAsInternetCalendar false.
                            // SaveUserEmailSettings creating a new EmailSettings produces exactly
                            // this case, since it writes only a notes child.
                            if (isCalendarSettingFound == false)
                            {
                                objUser.CalendarUserNameforMail = string.Empty;
                                objUser.CalendarUserPassword = string.Empty;
                                objUser.CalendarProvider = string.Empty;
                                objUser.CalendarPort = string.Empty;
                                objUser.IsSameAsInternetCalendar = false;
                            }

                            // A missing notes child clears the notes account fields and the
                            // same-as-calendar flag.
                            if (isNoteSettingFound == false)
                            {
                                objUser.UserNameForMail = string.Empty;
                                objUser.Password = string.Empty;
                                objUser.Provider = string.Empty;
                                objUser.Port = string.Empty;
                                objUser.IsSameAsCalendarSetting = false;
                            }
                        }
                    }

                    ImageSourceConverter converter = new ImageSourceConverter();
                    // The icon is null when the UserIconImage element is missing or holds only
                    // whitespace. Otherwise its text goes through ImageSourceConverter, the
                    // counterpart of the ToString text written by AddUser and UpdateUserDetails.
                    if (common.CheckTagExists("UserIconImage", xmlElementEx) && xmlElementEx.GetFirstElementByTagName("UserIconImage").InnerText != null)
                    {
                        objUser.Icon = null;
                        if (xmlElementEx.GetFirstElementByTagName("UserIconImage").InnerText.Trim() != string.Empty)
                        {
                            // If the converter cannot turn the text into an image it throws, and
                            // the catch makes the whole user read return null.
                            objUser.Icon = (ImageSource)converter.ConvertFrom((xmlElementEx.GetFirstElementByTagName("UserIconImage").InnerText));
                        }
                    }
                    else
                    {
                        objUser.Icon = null;
                    }
                    return objUser;
                }
                else
                {
                    // No User with this Id gives null.
                    return null;
                }

            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// This function update the user details in xml
        /// </summary>
        /// <param name="User"></param>
        /// <returns></returns>
        public bool UpdateUserDetails(UserObject User)
        {
            // Any failure, including a non-numeric Id or a save error, is logged and reported as
            // false.
            try
            {
                // Nothing is written when the document cannot be loaded or the user object is
                // null; both return false.
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                if (xmlDoc != null && User != null)
                {
                    // Get the user node
                    XmlElement Root = xmlDoc.DocumentElement;
                    // The Id string is converted to int before building the path. "007" therefore
                    // looks for Id='7', and an Id that is not a number throws FormatException,
                    // which becomes false.
                    Root = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + Convert.ToInt32(User.Id) + "']");
                    XmlNode xmlNode;
                    XmlNode xmlUserIcon;
                    // Only the name and the icon are refreshed here. Pen, note, webcam and mail
                    // settings stay as stored and are changed through their own save methods.
                    if (Root != null)
                    {
                        XmlElementEx xmlElementEx = new XmlElementEx(Root);
                        // Update user name
                        if (common.CheckTagExists("UserName", xmlElementEx))
                        {
                            // Assigning InnerXml replaces whatever the existing element held with
                            // the parsed text.
                            xmlElementEx.GetFirstElementByTagName("UserName").InnerXml = CommonDataFunctions.ModifyString(User.Name);

                        }
                        else
                        {
                            // A user element without a UserName gets one appended as its last
                            // child.
                            xmlNode = xmlDoc.CreateElement("UserName");
                            xmlNode.InnerXml = CommonDataFunctions.ModifyString(User.Name);
                            Root.AppendChild(xmlNode);
                        }

                        if (common.CheckTagExists("UserIconImage", xmlElementEx))
                        {
                            // Stored the same way AddUser stores it: empty for no icon, otherwise
                            // the icon's ToString text for GetUserDetails to convert back.
                            xmlElementEx.GetFirstElementByTagName("UserIconImage").InnerXml = User.Icon == null ? string.Empty : User.Icon.ToString();
                        }
                        else
                        {
                            xmlUserIcon = xmlDoc.CreateElement("UserIconImage");
                            xmlUserIcon.InnerXml = User.Icon == null ? string.Empty : User.Icon.ToString();
                            Root.AppendChild(xmlUserIcon);
                        }

                        // Saved only on the update path; the add path below saves through AddUser
                        // instead.
                        xmlDoc.Save(CommonDataFunctions.UsersFile);

                        return true;
                    }
                    else
                    {
                        // An unknown user is added instead. AddUser reloads the file itself, so
                        // the document loaded here is dropped unsaved, and the result is whatever
                        // AddUser returns.
                        return AddUser(User);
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
        /// This function update the email setting enable
        /// </summary>
        /// <param name="IsEnabled"></param>
        /// <returns></returns>
        public bool SetEnableFieldForNotes(bool IsEnabled)
        {
            // Errors are logged and reported as false, before anything is saved.
            try
            {
                // The target is always the user whose Id equals CommonDataFunctions.familyID; a
                // value of 0 returns false without touching the file.
                if (CommonDataFunctions.familyID != 0)
                {
                    XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);

                    if (xmlDoc != null)
                    {
                        // Get the user node
                        XmlElement Root = xmlDoc.DocumentElement;
                        // The path is built from familyID; the first User with that Id is the one
                        // changed.
                        Root = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + CommonDataFunctions.familyID + "']");

                        // When the user, its EmailSettings element or its notes child is missing,
                        // no attribute is created. The file is still saved unchanged and the
                        // method still returns true.
                        if (Root != null)
                        {
                            XmlElementEx xmlElementEx = new XmlElementEx(Root);

                            if (common.CheckTagExists("EmailSettings", xmlElementEx))
                            {
                                // GetElementsByTagName searches all descendants and never returns
                                // null; index 0 is the first EmailSettings in document order.
                                XmlNodeList xmlNodeList = Root.GetElementsByTagName("EmailSettings");

                                if (xmlNodeList != null)
                                {
                                    XmlNodeList xmlNodeChildList = xmlNodeList[0].ChildNodes;

                                    for (int i = 0; i < xmlNodeChildList.Count; i++)
                                    {
                                        // Each child is cast directly, so a non-element child
                                        // throws and the method returns false without saving.
                                        XmlElement xmlElement = (XmlElement)xmlNodeChildList.Item(i);

                                        if (xmlElement.Name == "EmailSettingsForNotes")
                                        {
                                            // Stores "True" or "False", which GetUserDetails reads
                                            // as IsNotesEmailSettingEnable; the break leaves any
                                            // later notes child unchanged.
                                            xmlElement.SetAttribute("isEmailSettingEnable", IsEnabled.ToString());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        xmlDoc.Save(CommonDataFunctions.UsersFile);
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
        /// This function saves the user's selected Webcam name to xml
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="SelectedWebCam"></param>
        public void SaveUserWebcamSettings(int UserId, string SelectedWebCam)
        {
            // The method returns nothing, so a failure is only visible in the log; callers cannot
            // tell whether the name was saved.
            try
            {
                // The loaded document is used without a null test; a null result throws at the
                // next line and is logged.
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                XmlElement Root = xmlDoc.DocumentElement;
                Root = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']");
                // When no User has this Id nothing is changed, but the document is still saved
                // below.
                if (Root != null)
                {
                    XmlElementEx xmlElementEx = new XmlElementEx(Root);
                    if (common.CheckTagExists("DefaultWebCam", xmlElementEx))
                    {
                        // The name is assigned through InnerXml, so it is parsed as markup. A
                        // plain name stays text and comes back unchanged as InnerText in
                        // GetUserDetails.
                        xmlElementEx.GetFirstElementByTagName("DefaultWebCam").InnerXml = SelectedWebCam;

                    }
                    else
                    {
                        // A user without a DefaultWebCam element gets one appended as its last
                        // child.
                        XmlNode xmlNode = xmlDoc.CreateElement("DefaultWebCam");
                        xmlNode.InnerXml = SelectedWebCam;
                        Root.AppendChild(xmlNode);
                    }
                }

                // Saved even when no user matched, in which case the file content stays the same.
                xmlDoc.Save(CommonDataFunctions.UsersFile);

            }
            catch (Exception ex)
            {
                // Only logging happens here; the exception does not reach the caller.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// This function saves the user's selected note color settings to xml
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="PenColor"></param>
        /// <param name="PenSize"></param>
        /// <param name="NoteBackground"></param>
        /// <param name="Font"></param>
        /// <returns></returns>
        public bool SaveUserNoteColorSettings(int UserId, string PenColor, string PenSize, string NoteBackground, string Font)
        {
            // Any failure, including a null document or a value that is not valid markup for
            // InnerXml, is logged and gives false.
            try
            {
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                XmlElement Root = xmlDoc.DocumentElement;
                // Only the first User with this Id is updated.
                Root = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']");
                if (Root != null)
                {
                    XmlElementEx xmlElementEx = new XmlElementEx(Root);
                    // Each of the four settings is either rewritten in place or appended as a new
                    // child, so calling this on a user missing any of them fills the gaps.
                    if (common.CheckTagExists("UserpenBrushColor", xmlElementEx))
                    {
                        xmlElementEx.GetFirstElementByTagName("UserpenBrushColor").InnerXml = PenColor;

                    }
                    else
                    {
                        XmlNode xmlNode = xmlDoc.CreateElement("UserpenBrushColor");
                        xmlNode.InnerXml = PenColor;
                        Root.AppendChild(xmlNode);
                    }
                    if (common.CheckTagExists("UserPenSize", xmlElementEx))
                    {
                        // Stored as the caller's text; GetUserDetails turns it back into a number
                        // through ConvertStringToPosition.
                        xmlElementEx.GetFirstElementByTagName("UserPenSize").InnerXml = PenSize;

                    }
                    else
                    {
                        XmlNode xmlNode = xmlDoc.CreateElement("UserPenSize");
                        xmlNode.InnerXml = PenSize;
                        Root.AppendChild(xmlNode);
                    }
                    if (common.CheckTagExists("UserNoteBackgroundColor", xmlElementEx))
                    {
                        xmlElementEx.GetFirstElementByTagName("UserNoteBackgroundColor").InnerXml = NoteBackground;

                    }
                    else
                    {
                        XmlNode xmlNode = xmlDoc.CreateElement("UserNoteBackgroundColor");
                        xmlNode.InnerXml = NoteBackground;
                        Root.AppendChild(xmlNode);
                    }
                    // This is the only place a UserFont element is written; until it runs for a
                    // user, GetUserDetails reports Arial.
                    if (common.CheckTagExists("UserFont", xmlElementEx))
                    {
                        xmlElementEx.GetFirstElementByTagName("UserFont").InnerXml = Font;

                    }
                    else
                    {
                        XmlNode xmlNode = xmlDoc.CreateElement("UserFont");
                        xmlNode.InnerXml = Font;
                        Root.AppendChild(xmlNode);
                    }
                    // All four values are saved together in a single write, after every element
                    // has been set.
                    xmlDoc.Save(CommonDataFunctions.UsersFile);
                    return true;
                }
                else
                {
                    // Unlike SaveUserWebcamSettings, an unknown user returns false and nothing is
                    // saved.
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
        /// This method deletes the user on the basis of his id
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public bool DeleteUser(int UserId)
        {
            // A failure anywhere, including one while moving the selection, is logged and returns
            // false with the file unchanged.
            try
            {
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                XmlElement Root = xmlDoc.DocumentElement;
                XmlElement xmlElem;

                // Only the first User with this Id is removed; a duplicate with the same Id stays.
                xmlElem = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']");
                if (xmlElem != null)
                {
                    // The indexer returns the first child element named IsSelected. The lower-case
                    // comparison matches both "True" as written by bool.ToString and "true".
                    if (xmlElem["IsSelected"] != null && xmlElem["IsSelected"].InnerText.ToLowerInvariant() == "true")
                    {
                        // Before the selected user is removed, the IsSelected flag of the User
                        // with Id 1001 is set to True. If that user or its IsSelected child is
                        // missing, this throws and nothing is deleted. When UserId is 1001 itself,
                        // the flag is set on the element about to be removed.
                        XmlElement SuperAdmin = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + 1001 + "']");
                        SuperAdmin["IsSelected"].InnerText = "True";
                    }

                    // The matched element is a direct child of the root because of the
                    // /DataRoot/User path, so RemoveChild on Root applies.
                    Root.RemoveChild(xmlElem);
                    xmlDoc.Save(CommonDataFunctions.UsersFile);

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
        /// This method returns the email addresses of the user by id
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public List<string> GetEmailAddresses(int UserId)
        {
            try
            {
                // Email addresses live in a separate file from the user profiles, keyed by the
                // same User Id attribute.
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersEmailFile);
                if (xmlDoc == null)
                {
                    return null;
                }

                XmlElement Root = xmlDoc.DocumentElement;
                Root = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']");

                List<string> lstEmails = new List<string>();
                if (Root != null)
                {

                    // GetElementsByTagName finds Email elements at any depth below the user, in
                    // document order.
                    XmlNodeList xmlList = Root.GetElementsByTagName("Email");
                    // A user with no Email elements gives null rather than an empty list, exactly
                    // as an unknown user does.
                    if (xmlList.Count > 0)
                    {
                        for (int i = 0; i < xmlList.Count; i++)
                        {
                            // Each address is returned as its element text, in file order,
                            // duplicates included.
                            string strEmail = xmlList.Item(i).InnerText;
                            lstEmails.Add(strEmail);
                        }
                        return lstEmails;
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
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        /// <summary>
        /// This method deletes the email address among the records
        /// </summary>
        /// <param name="strEmailAddress"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public bool DeleteEmailAddress(String strEmailAddress, int UserId)
        {
            try
            {
                // The loaded document is used without a null test; a null result throws and is
                // reported as false.
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersEmailFile);
                XmlElement Root = xmlDoc.DocumentElement;

                bool isDone = false;

                // Only the first User element with this Id is searched.
                XmlElement xmlElem = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']");
                if (xmlElem != null)
                {
                    XmlNodeList xmlList = xmlElem.GetElementsByTagName("Email");

                    if (xmlList.Count > 0)
                    {
                        // Only the first exactly matching address is removed. The comparison is
                        // case-sensitive, so "A@x" does not remove "a@x".
                        for (int i = 0; i < xmlList.Count; i++)
                        {
                            XmlElement xmlNode = (XmlElement)xmlList.Item(i);
                            String strEmailInXml = xmlNode.InnerText;

                            // string.CompareTo uses the current culture and returns 0 only for
                            // equal text. A null strEmailAddress throws here once the user has at
                            // least one Email, and the method returns false.
                            if (strEmailAddress.CompareTo(strEmailInXml) == 0)
                            {
                                // RemoveChild is called on the User element, so it works for Email
                                // elements that are its direct children; a deeper Email would make
                                // RemoveChild throw and the method return false.
                                xmlElem.RemoveChild(xmlNode);
                                // Saves right after the removal and then breaks. The break also
                                // stops the loop from walking the live node list, which shrinks as
                                // soon as the node is removed.
                                xmlDoc.Save(CommonDataFunctions.UsersEmailFile);
                                isDone = true;
                                break;
                            }
                        }
                        // False when the address was not found, in which case nothing is saved.
                        return isDone;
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
        /// This method saves the email address
        /// </summary>
        /// <param name="strEmail"></param>
        /// <param name="UserId"></param>
        public bool SaveEmailaddress(string strEmail, int UserId)
        {
            try
            {
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersEmailFile);

                // An empty address or a UserId of 0 returns false without saving; any other
                // address, including one of only spaces, is stored.
                if (xmlDoc != null && strEmail != string.Empty && UserId != 0)
                {
                    bool isNewEmail = true;
                    XmlElement xmlElem;
                    XmlElement Root = xmlDoc.DocumentElement;

                    // The first User element with this Id in the email file is used; when there is
                    // none, a new one is created below.
                    xmlElem = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + UserId + "']");
                    if (xmlElem != null)
                    {
                        XmlElementEx xmlElementEx = new XmlElementEx(xmlElem);

                        XmlNodeList xmlList = xmlElem.GetElementsByTagName("Email");

                        // Duplicate check by exact, case-sensitive text; the first equal address
                        // clears isNewEmail and stops the scan.
                        for (int i = 0; i < xmlList.Count; i++)
                        {
                            XmlElement xmlNode = (XmlElement)xmlList.Item(i);
                            String strEmailInXml = xmlNode.InnerText;

                            if (strEmail.CompareTo(strEmailInXml) == 0)
                            {
                                isNewEmail = false;
                                break;
                            }
                        }

                        // Appends only when the address is new, so repeated saves of the same
                        // address keep a single copy.
                        if (isNewEmail)
                        {
                            XmlNode xmlNode = xmlDoc.CreateElement("Email");
                            xmlNode.InnerXml = CommonDataFunctions.ModifyString(strEmail);
                            xmlElem.AppendChild(xmlNode);
                        }
                    }
                    else
                    {
                        Root = xmlDoc.DocumentElement;
                        // An unknown user gets a new User element with this Id and a single Email
                        // child, and isNewEmail stays true.
                        xmlElem = xmlDoc.CreateElement("User");

                        XmlAttribute attrId = xmlDoc.CreateAttribute("Id");
                        attrId.Value = UserId.ToString();
                        xmlElem.SetAttributeNode(attrId);
                        xmlElem.InnerXml = "<Email>" + CommonDataFunctions.ModifyString(strEmail) + "</Email>";

                        Root.AppendChild(xmlElem);
                    }

                    // The document is saved on every path through here, even when the address
                    // already existed and nothing changed.
                    xmlDoc.Save(CommonDataFunctions.UsersEmailFile);
                    // The result means "added", not "succeeded". Saving an address the user
                    // already has returns false, just like a failure; a new address, including one
                    // for a brand-new user element, returns true.
                    return isNewEmail;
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
        /// Writes the notes mail account for the user whose Id equals CommonDataFunctions.familyID.
        /// It updates the first existing EmailSettingsForNotes element, adds one under an existing
        /// EmailSettings, or creates EmailSettings with only a notes child. The result is true only
        /// when the user exists and the document is saved.
        /// </summary>
        public bool SaveUserEmailSettings(bool boolUseCalendarSettings, string strUserName, string strPassword, string strProvider, string strPort, bool boolIsSSLEnable)
        {
            // Any failure is logged and returns false without saving.
            try
            {
                // A familyID of 0 returns false before the file is loaded.
                if (CommonDataFunctions.familyID != 0)
                {
                    XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);

                    if (xmlDoc != null)
                    {
                        // Get the user node
                        XmlElement xmlElement;
                        XmlElement Root = xmlDoc.DocumentElement;

                        // Only the first User with the familyID Id is changed; an unknown user
                        // returns false without saving.
                        xmlElement = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + CommonDataFunctions.familyID + "']");
                        if (xmlElement != null)
                        {
                            XmlElementEx xmlElementEx = new XmlElementEx(xmlElement);
                            if (common.CheckTagExists("EmailSettings", xmlElementEx))
                            {
                                // GetElementsByTagName searches all descendants; index 0 is the
                                // first EmailSettings in document order.
                                XmlNodeList xmlNodeList = xmlElement.GetElementsByTagName("EmailSettings");

                                if (xmlNodeList != null)
                                {
                                    bool isNoteSettingFound = false;

                                    XmlNodeList xmlNodeChildList = xmlNodeList[0].ChildNodes;

                                    // Finds the first notes child; the breaks inside mean later
                                    // notes children are never changed.
                                    for (int i = 0; i < xmlNodeChildList.Count; i++)
                                    {
                                        // Each child is cast directly, so a non-element child
                                        // throws and the method returns false without saving.
                                        XmlElement xmlElementChild = (XmlElement)xmlNodeChildList.Item(i);

                                        if (xmlElementChild.Name == "EmailSettingsForNotes")
                                        {
                                            isNoteSettingFound = true;

                                            // The SSL and same-as-calendar attributes are written
                                            // before the early break, so they are updated
                                            // whichever way the flag is set.
                                            xmlElementChild.SetAttribute("isSSLEnable", boolIsSSLEnable.ToString());
                                            xmlElementChild.SetAttribute("isSameAsCalendar", boolUseCalendarSettings.ToString());

                                            // When the calendar account is to be reused, the
                                            // stored provider, user name, password and port are
                                            // left as they were. For example, calling with true
                                            // keeps the old Port text untouched.
                                            if (boolUseCalendarSettings == true)
                                            {
                                                break;
                                            }

                                            // Only a non-empty password is passed through
                                            // ProtectData; an empty one is written as an empty
                                            // element. GetUserDetails applies UnprotectData to
                                            // what is stored here.
                                            if (!String.IsNullOrEmpty(strPassword))
                                            {
                                                strPassword = CommonDataFunctions.ProtectData(strPassword);
                                            }

                                            // Updating the Email setting information into the XML file.
                                            XmlElementEx xmlElementExChild = new XmlElementEx(xmlElementChild);
                                            // The four children are assigned through InnerXml;
                                            // only the user name passes through ModifyString, the
                                            // other values are parsed as they are.
                                            xmlElementExChild.GetFirstElementByTagName("Provider").InnerXml = strProvider;
                                            xmlElementExChild.GetFirstElementByTagName("UserName").InnerXml = CommonDataFunctions.ModifyString(strUserName);
                                            xmlElementExChild.GetFirstElementByTagName("Password").InnerXml = strPassword;
                                            xmlElementExChild.GetFirstElementByTagName("Port").InnerXml = strPort;
                                            break;
                                        }
                                    }

                                    // No notes child was found, so one is built with the same
                                    // attributes and children as in the update path. Here the four
                                    // values are written even when boolUseCalendarSettings is
                                    // true.
                                    if (isNoteSettingFound == false)
                                    {
                                        // The path starts at the document root and resolves to the
                                        // EmailSettings child of the first User with the familyID
                                        // Id.
                                        XmlElement xmlEmailSettingsElement = (XmlElement)Root.SelectSingleNode("/DataRoot/User[@Id='" + CommonDataFunctions.familyID + "']/EmailSettings");
                                        XmlElement xmlEmailSettingsElementForNotes = xmlDoc.CreateElement("EmailSettingsForNotes");

                                        XmlAttribute xmlEmailSettingsElementForNotesIsSameAsCalendar = xmlDoc.CreateAttribute("isSameAsCalendar");
                                        xmlEmailSettingsElementForNotesIsSameAsCalendar.Value = boolUseCalendarSettings.ToString();
                                        xmlEmailSettingsElementForNotes.SetAttributeNode(xmlEmailSettingsElementForNotesIsSameAsCalendar);
                                        XmlAttribute xmlEmailSettingsElementForNotesSSL = xmlDoc.CreateAttribute("isSSLEnable");
                                        xmlEmailSettingsElementForNotesSSL.Value = boolIsSSLEnable.ToString();
                                        xmlEmailSettingsElementForNotes.SetAttributeNode(xmlEmailSettingsElementForNotesSSL);

                                        if (!String.IsNullOrEmpty(strPassword))
                                        {
                                            strPassword = CommonDataFunctions.ProtectData(strPassword);
                                        }

                                        // The children are written in the order Provider,
                                        // UserName, Password, Port; GetUserDetails finds them by
                                        // name, so the order does not affect reading.
                                        xmlEmailSettingsElementForNotes.InnerXml = "<Provider>" + strProvider + "</Provider><UserName>" + CommonDataFunctions.ModifyString(strUserName) + "</UserName><Password>" + strPassword + "</Password><Port>" + strPort + "</Port>";
                                        xmlEmailSettingsElement.AppendChild(xmlEmailSettingsElementForNotes);

                                        // EmailSettings is already a child of this user, so
                                        // AppendChild moves it to the end of the user's children
                                        // rather than adding a copy.
                                        xmlElement.AppendChild(xmlEmailSettingsElement);
                                    }
                                }
                            }
                            else
                            {   // create new node of EmailSettings and save it to elemet
                                // The new EmailSettings gets only a notes child. GetUserDetails
                                // will therefore clear the calendar mail fields and
                                // IsSameAsInternetCalendar for this user until a calendar child
                                // exists.
                                XmlElement xmlEmailSettingsElement = xmlDoc.CreateElement("EmailSettings");
                                XmlElement xmlEmailSettingsElementForNotes = xmlDoc.CreateElement("EmailSettingsForNotes");

                                XmlAttribute xmlEmailSettingsElementForNotesIsSameAsCalendar = xmlDoc.CreateAttribute("isSameAsCalendar");
                                xmlEmailSettingsElementForNotesIsSameAsCalendar.Value = boolUseCalendarSettings.ToString();
                                xmlEmailSettingsElementForNotes.SetAttributeNode(xmlEmailSettingsElementForNotesIsSameAsCalendar);
                                XmlAttribute xmlEmailSettingsElementForNotesSSL = xmlDoc.CreateAttribute("isSSLEnable");
                                xmlEmailSettingsElementForNotesSSL.Value = boolIsSSLEnable.ToString();
                                xmlEmailSettingsElementForNotes.SetAttributeNode(xmlEmailSettingsElementForNotesSSL);

                                // As in the other two paths, only a non-empty password is
                                // protected before it is written.
                                if (!String.IsNullOrEmpty(strPassword))
                                {
                                    strPassword = CommonDataFunctions.ProtectData(strPassword);
                                }

                                xmlEmailSettingsElementForNotes.InnerXml = "<Provider>" + strProvider + "</Provider><UserName>" + CommonDataFunctions.ModifyString(strUserName) + "</UserName><Password>" + strPassword + "</Password><Port>" + strPort + "</Port>";
                                xmlEmailSettingsElement.AppendChild(xmlEmailSettingsElementForNotes);
                                // The new EmailSettings becomes the user's last child.
                                xmlElement.AppendChild(xmlEmailSettingsElement);
                            }
                        }
                        else
                        {
                            return false;
                        }

                        // A single save covers whichever of the three paths ran.
                        xmlDoc.Save(CommonDataFunctions.UsersFile);
                        return true;
                    }
                    else
                    {
                        // A document that could not be loaded returns false without saving.
                        return false;
                    }
                }
                else
                {
                    // Reached when familyID is 0.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The catch logs the exception and returns false; because Save comes last, the
                // file keeps its previous content.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }


        #endregion
    }
}
