/*
 * Wraps a user data-access singleton for user records, note drawing settings, webcam choice and
 * family email addresses, and keeps the active user's note settings in static fields. The static
 * constructor loads user 1001 and copies its note background, pen color, pen size and font into
 * those fields. A successful note-settings save refreshes the same fields. Most methods catch
 * exceptions, log them and return false or null, but the email address methods let exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BelreRio.DAL.User;
using LorvoVan.Common;
using BelreRio.Objects;
using BelreRio.DAL.Common;

namespace BelreRio.Classes
{
    public class UserClass
    {       
        private UserInteraction objUserInteraction = UserInteraction.Instance;

        /// <summary>
        /// Static, so every instance and every caller reads the same note settings.
        /// </summary>
        public static string _NoteBackground = "", _PenColor = "";

        public static double _PenSize;

        public static string _FontFamily = "";

        /// <summary>
        /// Neither the static constructor nor SaveUserWebcamSettings assigns this field.
        /// </summary>
        public static string _DefaultWebcam = "";

        /// <summary>
        /// Replaced by SetActiveUserDetails, which leaves the static note settings as they were.
        /// </summary>
        public static UserObject user = null;

        /// <summary>
        /// Runs once, before first use of the class. If user 1001 is not found, the fields keep
        /// their defaults: empty strings and pen size 0.
        /// </summary>
        static UserClass()
        {
            UserInteraction objUserInteraction = UserInteraction.Instance;
            user = objUserInteraction.GetUserDetails(1001);

            if (user != null)
            {
                _NoteBackground = user.NoteBackground;
                _PenColor = user.PenBrushColor;
                // The en-US culture makes "2.5" parse as 2.5 whatever the machine's culture is. A
                // null string gives 0.
                _PenSize = Convert.ToDouble(user.PenSize,new CultureInfo("en-US"));
                _FontFamily = user.FontFamily;
            }
        }

        public bool AddUser(UserObject objUser)
        {
            try
            {
                // False or null from the data layer passes through unchanged. Only exceptions are
                // turned into false.
                return objUserInteraction.AddUser(objUser);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        public void SetActiveUserDetails(int UserId)
        {
            user = objUserInteraction.GetUserDetails(UserId);
        }

        public UserObject GetUserDetails(int UserId)
        {
            try
            {
                return objUserInteraction.GetUserDetails(UserId);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        public bool UpdateUserDetails(UserObject User)
        {
            try
            {
                return objUserInteraction.UpdateUserDetails(User);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        public bool SaveUserNoteColorSettings(int UserId, string PenColor, string PenSize, string NoteBackground,string Font)
        {
            try 
            {
                bool bSaveUserColorSettings = objUserInteraction.SaveUserNoteColorSettings(UserId, PenColor, PenSize, NoteBackground,Font);

                // The static fields change only after the store reports success, so they match
                // what was saved.
                if (bSaveUserColorSettings)
                {
                    _NoteBackground = NoteBackground;
                    // A pen size that does not parse throws here after the save succeeded.
                    // _NoteBackground is already updated, the other fields are not, and the method
                    // returns false.
                    _PenSize = Convert.ToDouble(PenSize, new CultureInfo("en-US"));
                    _PenColor = PenColor;
                    _FontFamily = Font;
                }

                return bSaveUserColorSettings;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        public void SaveUserWebcamSettings(int UserId, string SelectedWebcam)
        {
            try
            {
                // The data layer's result is not used; failures are only logged.
                objUserInteraction.SaveUserWebcamSettings(UserId, SelectedWebcam);

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        //Email Related functions
        public List<string> GetUserEmailAddresses()
        {
            // Scoped to CommonDataFunctions.familyID rather than to a user id, with no exception
            // handling.
            return objUserInteraction.GetEmailAddresses(CommonDataFunctions.familyID);
        }
        public bool SaveEmailAddress(string Email)
        {
            return objUserInteraction.SaveEmailaddress(Email, CommonDataFunctions.familyID);
        }

        public bool DeleteEmailAddress(string strEmailAddress)
        {
            return objUserInteraction.DeleteEmailAddress(strEmailAddress, CommonDataFunctions.familyID);
        }

        public bool SaveUserEmailSettings(bool boolUseCalendarSettings, string strUserName, string strPassword, string strProvider, string strPort, bool boolIsSSLEnable)
        {
            try
            {
                // No user or family id is passed, so the data layer decides whose settings these
                // are.
                return objUserInteraction.SaveUserEmailSettings(boolUseCalendarSettings, strUserName, strPassword, strProvider, strPort, boolIsSSLEnable);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        public bool SetEnableFieldForNotes(bool IsEnabled)
        {
            try
            {
                return objUserInteraction.SetEnableFieldForNotes(IsEnabled);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }
    }
}
