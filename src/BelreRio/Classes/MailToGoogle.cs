/*
 * Sends notes and to-do lists as SMTP mail using account settings stored for the current family,
 * and checks mail account settings in two ways. SendEmail picks the server, port and credentials
 * from the user record and builds a message with an optional file attachment and a body made from
 * localized resource strings. It then hands the message to a new thread that does the blocking
 * send. That thread and the catch blocks turn failures into localized messages, write them to the
 * exception log and raise the private RaiseError event on the WPF dispatcher, so the handler runs
 * on the UI thread. The two AuthenicateUser overloads test an account either by a raw TCP connect
 * followed by a Google account login form post, or by sending a message to the account itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Threading;
using BelreRio.DAL.Common;
using BelreRio.DAL.User;
using BelreRio.Objects;
using LorvoVan.Common;
namespace BelreRio.Classes
{
    //SMTP Email Class For Google Mail.
    public class MailToGoogle : SendMail
    {
        #region Variables
        /// <summary>
        /// Signature used for error reporting; the argument is typed Object so the delegate can be
        /// passed straight to Dispatcher.Invoke with the exception as its single argument.
        /// </summary>
        delegate void raiseError(Object ex);
        /// <summary>
        /// Private event that carries every user-visible mail error out of this class; the only
        /// subscriber in this class is the one added by the constructor.
        /// </summary>
        private event raiseError RaiseError;
        #endregion


        /// <summary>
        /// Subscribing here means RaiseError already has a handler before any send or check method
        /// runs.
        /// </summary>
        public MailToGoogle()
        {
            this.RaiseError += new raiseError(MailToGoogle_RaiseError);
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke, so it executes on the UI thread even when the error came
        /// from the mail-sender thread.
        /// </summary>
        void MailToGoogle_RaiseError(Object ex)
        {
            // The cast assumes the raised object is an Exception; every Invoke call in this class
            // passes one.
            BelreRio.CommonControls.Common.HandleError((Exception)ex, this);
        }


        public override bool SendEmail(string MailTo, List<Object> Attachment)
        {
            throw new Exception(@"The method or operation is not implemented.");
        }
        /// <summary>
        /// This Function will help the user to Send the Mail to the given mail Address.
        /// </summary>
        /// <param name="MailTo">Receiver's Mail Address.</param>
        /// <param name="Attachment">The Content (Image) to Send to the receiver.</param>
        /// <returns>Returns true if the mail is sent </returns>
        public override bool SendEmail(string MailTo, Object Attachment, ObjectStatus AttachmentStatus, ObjectType AttachmentType, string AttachmentPath)
        {
            try
            {
                // The user record for the current family ID supplies both the main and the
                // calendar mail settings chosen below.
                UserInteraction objUserInteraction = UserInteraction.Instance;
                UserObject objUserObject = objUserInteraction.GetUserDetails(CommonDataFunctions.familyID);

                #region Variables
                string strSender = string.Empty;
                string strUsername = string.Empty;
                string strPassword = string.Empty;
                string strPort = string.Empty;
                string strAccountNo = string.Empty; 
                #endregion

                // Event mail always uses the main provider settings. Notes and to-do lists use the
                // calendar settings only when IsSameAsCalendarSetting is set, and otherwise fall
                // back to the main ones.
                if (AttachmentType == ObjectType.Event)
                {
                    strSender = objUserObject.Provider;
                    strUsername = objUserObject.UserNameForMail;
                    strPassword = objUserObject.Password;
                    strPort = objUserObject.Port;
                }
                else if (objUserObject.IsSameAsCalendarSetting)
                {
                    strSender = objUserObject.CalendarProvider;
                    strUsername = objUserObject.CalendarUserNameforMail;
                    strPassword = objUserObject.CalendarUserPassword;
                    strPort = objUserObject.CalendarPort;  
                }
                else
                {
                    strSender = objUserObject.Provider;
                    strUsername = objUserObject.UserNameForMail;
                    strPassword = objUserObject.Password;
                    strPort = objUserObject.Port;
                }

                // The login name doubles as the From address, so it must be a well-formed e-mail
                // address; otherwise the MailAddress constructor throws, the catch below logs it,
                // raises an error and the method returns false.
                strAccountNo = strUsername;

                // A missing server name ends the call with false before any network object is
                // built, and no error is raised or logged.
                if (strSender == null || strSender == string.Empty)
                    return false;

                // The port is stored as text; Convert.ToInt32 throws a FormatException for
                // non-numeric text, which lands in the catch below and yields false.
                SmtpClient smtpClient = new SmtpClient(strSender, Convert.ToInt32(strPort));

                NetworkCredential nCredentials = new NetworkCredential(strUsername, strPassword);
                // SSL is forced on for every send through this method, unlike the five-argument
                // AuthenicateUser, which takes it as a parameter.
                smtpClient.EnableSsl = true;
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = nCredentials;

                MailMessage m_objMailMessage = new MailMessage();
                m_objMailMessage.From = new MailAddress(strAccountNo);
                m_objMailMessage.To.Add(MailTo);

                // An empty path means the message goes out with no attachment; the body then also
                // omits the note that mentions one.
                if (AttachmentPath != string.Empty)
                {
                    Attachment aMailAttachment;
                    // Event files are attached with no media type given, while note and list files
                    // are always labelled as JPEG images.
                    if (AttachmentType == ObjectType.Event)
                    {
                        aMailAttachment = new Attachment(AttachmentPath);
                    }
                    else
                    {
                        aMailAttachment = new Attachment(AttachmentPath, System.Net.Mime.MediaTypeNames.Image.Jpeg);
                    }
                    m_objMailMessage.Attachments.Add(aMailAttachment);
                }

                // For every UI language except Russian, Thai, Bulgarian, Greek, Korean, Japanese,
                // Chinese and Polish, subject and body use Encoding.Default, the system ANSI code
                // page on .NET Framework. For those eight languages the encodings are left at the
                // MailMessage defaults.
                if (!(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ru") && !(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "th") && !(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "bg") && !(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "el") && !(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ko") && !(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja") && !(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh") && !(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant() == "pl"))
                {
                    m_objMailMessage.SubjectEncoding = System.Text.Encoding.Default;
                    m_objMailMessage.BodyEncoding = System.Text.Encoding.Default;
                }

                #region			Setting the Body

                // Both body types share one layout: a From line, a To line, a blank line, then an
                // intro sentence. The intro ends with a period when there is no content and with a
                // colon when content follows on its own lines.
                if (AttachmentType == ObjectType.Note)
                {
                    // The Attachment object must really be a NoteObject when the type is Note, or
                    // this cast throws and the method returns false.
                    NoteObject objNote = (NoteObject)Attachment;
                    string strBodyNoteLine1 = (string)System.Windows.Application.Current.FindResource("MAIL_BodyNoteLine1");
                    if (strBodyNoteLine1.Contains("strSender") == true)
                        strBodyNoteLine1 = strBodyNoteLine1.Replace("strSender", strUsername);
                    if (string.IsNullOrEmpty(objNote.NoteText))
                    {
                        strBodyNoteLine1 += ".";
                        m_objMailMessage.Subject = (string)Application.Current.FindResource("MAIL_Sub_Note");

                        m_objMailMessage.Body = (string)Application.Current.FindResource("MAIL_From") + " " + strUsername + Environment.NewLine
                            + (string)Application.Current.FindResource("MAIL_To") + " " + MailTo + Environment.NewLine + Environment.NewLine + strBodyNoteLine1;
                    }
                    else
                    {
                        strBodyNoteLine1 += ":";
                        m_objMailMessage.Subject = (string)Application.Current.FindResource("MAIL_Sub_Note");
                        m_objMailMessage.Body = (string)Application.Current.FindResource("MAIL_From") + " " + strUsername + Environment.NewLine
                         + (string)Application.Current.FindResource("MAIL_To") + " " + MailTo + Environment.NewLine + Environment.NewLine + strBodyNoteLine1 + Environment.NewLine + Environment.NewLine + objNote.NoteText + Environment.NewLine;
                    }
                    // When a file is attached, one more localized line is appended after the body
                    // so the reader knows to look for it.
                    if (AttachmentPath != string.Empty)
                        m_objMailMessage.Body = m_objMailMessage.Body + Environment.NewLine + (string)Application.Current.FindResource("EM_chbNote");
                }
                else if (AttachmentType == ObjectType.ToDoList)
                {
                    ToDoListObject objToDoList = (ToDoListObject)Attachment;
                    // The loop walks every item but only keeps items with a non-empty title, not
                    // trashed and with a positive Id. For three items where one is trashed and one
                    // has Id 0, only the remaining title is listed, one title per line.
                    int iCount = objToDoList.ItemList.Count;
                    int iOrgCount = 0;
                    string strItemDesc = string.Empty;
                    for (int i = 0; i < iCount; i++)
                    {
                        ToDoItemObject objToDoItem = objToDoList.ItemList[i];
                        if ((!string.IsNullOrEmpty(objToDoItem.Title)) && (objToDoItem.IsTrashed == false) && (objToDoItem.Id > 0))
                        {
                            strItemDesc += objToDoItem.Title + Environment.NewLine;
                            iOrgCount++;
                        }
                    }

                    string strBodyToDoLine1 = (string)System.Windows.Application.Current.FindResource("MAIL_BodyToDoLine1");
                    if (strBodyToDoLine1.Contains("strSender"))
                        strBodyToDoLine1 = strBodyToDoLine1.Replace("strSender", strUsername);
                    m_objMailMessage.Subject = (string)Application.Current.FindResource("MAIL_Sub_List");
                    // If no item qualified, the intro ends with a period and nothing follows;
                    // otherwise the collected titles follow after a blank line.
                    if (string.IsNullOrEmpty(strItemDesc))
                    {
                        strBodyToDoLine1 += ".";
                        m_objMailMessage.Body = (string)Application.Current.FindResource("MAIL_From") + " " + strUsername + Environment.NewLine
                               + (string)Application.Current.FindResource("MAIL_To") + " " + MailTo + Environment.NewLine + Environment.NewLine + strBodyToDoLine1;
                    }
                    else
                    {
                        strBodyToDoLine1 += ":";
                        m_objMailMessage.Body = (string)Application.Current.FindResource("MAIL_From") + " " + strUsername + Environment.NewLine
                             + (string)Application.Current.FindResource("MAIL_To") + " " + MailTo + Environment.NewLine + Environment.NewLine + strBodyToDoLine1 + Environment.NewLine + Environment.NewLine + strItemDesc + Environment.NewLine;
                    }
                    // Same attachment hint as for notes, but using the list-specific resource
                    // string.
                    if (AttachmentPath != string.Empty)
                        m_objMailMessage.Body = m_objMailMessage.Body + Environment.NewLine + (string)Application.Current.FindResource("EM_chbList");
                }
                #endregion

                // The anonymous method captures smtpClient from this call, and the message travels
                // as the thread's start parameter. Threads created this way are foreground
                // threads, so the process stays alive until the send finishes.
                ParameterizedThreadStart pts = new ParameterizedThreadStart(delegate (Object MailMsg) { SendMail(smtpClient, MailMsg); });
                Thread thrdMailSender = new Thread(pts);
                // Once the thread starts the method returns true, so the result only means the
                // message was built and queued. Delivery failures surface later through
                // RaiseError, never through this return value.
                thrdMailSender.Start(m_objMailMessage);
            }
            catch (Exception es)
            {
                // Failures while preparing the message are logged with their original details and
                // then shown through the UI dispatcher before returning false.
                ExceptionLogger.AppendToLog(es);
                if (this.RaiseError != null)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, es);

                return false;

            }

            return true;
        }

        /// <summary>
        /// Runs on the worker thread. It performs the blocking SMTP send, translates failures into
        /// one localized message raised on the UI thread, and always disposes the message.
        /// </summary>
        private void SendMail(SmtpClient smtpClient, Object MailMsg)
        {
            MailMessage mailMessage = (MailMessage)MailMsg;
            try
            {

                smtpClient.Send(mailMessage);
            }
            catch (SmtpException smtpEx)
            {
                Exception ex = new Exception();
                ExceptionLogger.AppendToLog(smtpEx);
                // An inner exception takes priority over the status code. A WebException inner
                // means a connect failure or closed connection when that is its status, and any
                // other network status maps to the generic SMTP message.
                if (smtpEx.InnerException != null)
                {
                    ExceptionLogger.AppendToLog(smtpEx);
                    if (smtpEx.InnerException is WebException)
                    {
                        WebException webEx = (WebException)smtpEx.InnerException;
                        if (webEx.Status == System.Net.WebExceptionStatus.ConnectFailure || webEx.Status == System.Net.WebExceptionStatus.ConnectionClosed)
                        {
                            ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailConnection"));
                            ExceptionLogger.AppendToLog(ex);
                        }
                        else
                        {
                            ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                            ExceptionLogger.AppendToLog(ex);
                        }
                    }
                    else if (smtpEx.InnerException is FormatException)
                    {
                        // A FormatException inner is mapped to a sending-failure message only when
                        // the local machine name contains a character outside A–Z, a–z and 0–9.
                        // For a purely alphanumeric name, ex keeps the instance created at the top
                        // of this block.
                        ExceptionLogger.AppendToLog(smtpEx);
                        string strMachineName = System.Environment.MachineName;
                        System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9]");
                        if (rx.IsMatch(strMachineName))
                        {
                            ex = new SmtpException((string)Application.Current.FindResource("ERR_MailSendingFailure"));
                            ExceptionLogger.AppendToLog(ex);
                        }
                    }
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.GeneralFailure || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ServiceNotAvailable || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.LocalErrorInProcessing)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MailboxBusy || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MailboxUnavailable || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ExceededStorageAllocation)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailHost"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ClientNotPermitted || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MustIssueStartTlsFirst)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_SendMailFailure"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    ExceptionLogger.AppendToLog(ex);
                }
                // The translated exception, not the original SmtpException, is what the UI
                // receives; the original has already been logged above.
                if (this.RaiseError != null)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex);
            }
            catch (SocketException)
            {
                Exception ex = new Exception((string)Application.Current.FindResource("ERR_MailFailConnection"));
                ExceptionLogger.AppendToLog(ex);
                if (this.RaiseError != null)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex);
            }
            catch (Exception)
            {
                Exception ex = new Exception((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                ExceptionLogger.AppendToLog(ex);
                if (this.RaiseError != null)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex);
            }
            finally
            {
                // Disposing the message releases the attachment's file stream, which has to happen
                // before the file can be deleted. The file to delete is rebuilt from ImagesPath
                // plus the first attachment's name, so only a copy in that folder is removed, and
                // only if it exists.
                if (mailMessage.Attachments.Count > 0)
                {
                    string tempAttachFile = CommonDataFunctions.ImagesPath + @"\" + mailMessage.Attachments[0].Name;
                    mailMessage.Dispose();
                    if (System.IO.File.Exists(tempAttachFile))
                        System.IO.File.Delete(tempAttachFile);
                }
                else
                {
                    mailMessage.Dispose();
                }
            }
        }

        /// <summary>
        /// Checks reachability with a plain TCP connect to the first resolved address of the host,
        /// then posts the credentials as a login form. Success of both calls returns true, and the
        /// response text is not inspected.
        /// </summary>
        public override bool AuthenicateUser(string provider, int port, string username, string password)
        {
            try
            {
                IPHostEntry iphost = Dns.Resolve(provider);//Get host server name
                // Only the first address in the DNS result is tried; an unreachable first address
                // fails the check even if others would work.
                IPEndPoint endPoint = new IPEndPoint(iphost.AddressList[0], port);//Combine Server with port
                using (Socket socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    // The socket is opened only to prove the host and port accept connections, and
                    // is closed as soon as the using block ends.
                    socket.Connect(endPoint);
                }
                string url = "https://www.google.com/accounts/ClientLogin";
                NameValueCollection formData = new NameValueCollection();
                formData.Add("accountType", "HOSTED_OR_GOOGLE");
                formData.Add("Email", username);
                formData.Add("Passwd", password);
                // The form fields follow the Google ClientLogin request format, with the
                // application name from CommonDataFunctions as the source value.
                formData.Add("service", "cl");
                formData.Add("source", CommonDataFunctions.strAppName);
                WebClient myClient = new WebClient();
                // UploadValues throws a WebException when the server answers with an error status
                // such as rejected credentials; that lands in the general catch below and is
                // reported as an authentication failure.
                string html = Encoding.Default.GetString(myClient.UploadValues(url, formData));

            }

            catch (SmtpException smtpEx)
            {

                ExceptionLogger.AppendToLog(smtpEx);
                Exception ex = new Exception();
                // Same status-to-message mapping as in SendMail. For an inner exception that is
                // not a WebException, this branch raises its own generic SMTP message at once, and
                // the event is then raised again below with ex.
                if (smtpEx.InnerException != null)
                {
                    ExceptionLogger.AppendToLog(smtpEx);
                    if (smtpEx.InnerException is WebException)
                    {
                        WebException webEx = (WebException)smtpEx.InnerException;
                        if (webEx.Status == System.Net.WebExceptionStatus.ConnectFailure || webEx.Status == System.Net.WebExceptionStatus.ConnectionClosed)
                        {
                            ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailConnection"));
                            ExceptionLogger.AppendToLog(ex);
                        }
                        else
                        {
                            ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                            ExceptionLogger.AppendToLog(ex);
                        }
                    }
                    else
                    {
                        Exception ex1 = new Exception((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                        ExceptionLogger.AppendToLog(ex1);
                        if (this.RaiseError != null)
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex1);
                    }
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.GeneralFailure || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ServiceNotAvailable || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.LocalErrorInProcessing)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MailboxBusy || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MailboxUnavailable || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ExceededStorageAllocation)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailHost"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ClientNotPermitted || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MustIssueStartTlsFirst)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_SendMailFailure"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    ExceptionLogger.AppendToLog(ex);
                }
                if (this.RaiseError != null)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex);
                return false;
            }
            catch (SocketException)
            {
                Exception ex = new Exception((string)Application.Current.FindResource("ERR_MailFailConnection"));
                ExceptionLogger.AppendToLog(ex);
                if (this.RaiseError != null)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex);
                return false;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);

                // A WebException here comes from the login post, so it is shown as an
                // authentication failure; any other error, such as a DNS lookup failure, gets the
                // generic SMTP message.
                if (ex is WebException)
                {
                    Exception ex1 = new Exception((string)Application.Current.FindResource("ERR_Authentication_Failure"));
                    ExceptionLogger.AppendToLog(ex1);
                    if (this.RaiseError != null)
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex1);
                }
                else
                {
                    Exception ex1 = new Exception((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    ExceptionLogger.AppendToLog(ex1);
                    if (this.RaiseError != null)
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex1);
                }
                return false;

            }

            return true;
        }

        /// <summary>
        /// Checks an account by actually sending a message from the address to itself with the
        /// given server, port, SSL choice and credentials. The method returns true only when Send
        /// returns without throwing.
        /// </summary>
        public override bool AuthenicateUser(string provider, int port, string username, string password, bool boolIsSLLEnable)
        {
            try
            {
                MailMessage m = new MailMessage();

                // The login name is used as both sender and recipient, so it must be a full e-mail
                // address or the MailAddress constructor throws before any network activity.
                m.From = new MailAddress(username);
                m.To.Add(username);
                m.Subject = "Welcome to Corvina Note's";

                StringBuilder builderMessageBody = new StringBuilder();

                builderMessageBody.Append("Welcome to Corvina Note's E-Mail notification feature" + Environment.NewLine);
                builderMessageBody.Append("You just have enabled E-Mail notification support on Corvina Notes" + Environment.NewLine);
                builderMessageBody.Append("Please note that all E-Mail notifications will be sent through this account only.");

                m.Body = builderMessageBody.ToString();

                SmtpClient smtp = new SmtpClient(provider, port);
                NetworkCredential credential = new NetworkCredential(username, password);


                // Unlike SendEmail, SSL here follows the caller's flag, so the check can also
                // succeed for servers that do not use SSL.
                smtp.EnableSsl = boolIsSLLEnable;
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = credential;
                // This send is synchronous on the calling thread, so the caller waits for the
                // server's answer and gets a definite true or false.
                smtp.Send(m);

            }
            catch (SmtpException smtpEx)
            {
                
                ExceptionLogger.AppendToLog(smtpEx);
                Exception ex = new Exception();
                if (smtpEx.InnerException != null)
                {
                    ExceptionLogger.AppendToLog(smtpEx);
                    // For this check a connect failure or closed connection shows the send-failure
                    // message rather than the connection message used by SendMail.
                    if (smtpEx.InnerException is WebException)
                    {
                        WebException webEx = (WebException)smtpEx.InnerException;
                        if (webEx.Status == System.Net.WebExceptionStatus.ConnectFailure || webEx.Status == System.Net.WebExceptionStatus.ConnectionClosed)
                        {
                            ex = new SmtpException((string)Application.Current.FindResource("ERR_SendMailFailure"));
                            ExceptionLogger.AppendToLog(ex);
                        }
                        else
                        {
                            ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                            ExceptionLogger.AppendToLog(ex);
                        }
                        }
                    else if (smtpEx.InnerException is System.ArgumentOutOfRangeException)
                    {
                        ex = new SmtpException((string)Application.Current.FindResource("ERR_Port"));
                        ExceptionLogger.AppendToLog(ex);
                    }
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.GeneralFailure || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ServiceNotAvailable || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.LocalErrorInProcessing)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MailboxBusy || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MailboxUnavailable || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ExceededStorageAllocation)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailHost"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else if (smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.ClientNotPermitted || smtpEx.StatusCode == System.Net.Mail.SmtpStatusCode.MustIssueStartTlsFirst)
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_SendMailFailure"));
                    ExceptionLogger.AppendToLog(ex);
                }
                else
                {
                    ex = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    ExceptionLogger.AppendToLog(ex);
                }
                if (this.RaiseError != null)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex);
                return false;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);

                // A WebException outside an SmtpException is shown as a send failure; everything
                // else, including invalid address formats, gets the generic SMTP message.
                if (ex is WebException)
                {
                    Exception ex1 = new Exception((string)Application.Current.FindResource("ERR_SendMailFailure"));
                    ExceptionLogger.AppendToLog(ex1);
                    if (this.RaiseError != null)
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex1);
                }
                else
                {
                    Exception ex1 = new Exception((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    ExceptionLogger.AppendToLog(ex1);
                    if (this.RaiseError != null)
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, RaiseError, ex1);
                }
                return false;

            }

            return true;
        }

    }



}
