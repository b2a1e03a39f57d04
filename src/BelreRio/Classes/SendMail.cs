/*
 * Declares the contract for emailing notes, to-do lists and events and for signing in to a mail
 * server, leaving every implementation to a derived class.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using BelreRio.Classes;

namespace BelreRio.Classes
{
    public abstract class SendMail
    {
        #region GLOBAL DECLARATION
        /// <summary>
        /// Only New is given an explicit value, so Updated and Deleted take the next integers, 1
        /// and 2.
        /// </summary>
        public enum ObjectStatus
        {
            New = 0,
            Updated, //1
            Deleted, //2
        }

        public enum ObjectType
        {
            Note,
            ToDoList,
            Event
        }
        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// Sends one item, with its status and type, plus the file at the given path.
        /// </summary>
        public abstract bool SendEmail(string MailTo, object Attachment, ObjectStatus AttachmentStatus, ObjectType AttachmentType, string AttachmentPath);

        public abstract bool SendEmail(string MailTo, List<Object> Attachment);

        public abstract bool AuthenicateUser(string provider, int port, string username, string password);

        /// <summary>
        /// Same as the four-argument overload, with a flag added as the last argument.
        /// </summary>
        public abstract bool AuthenicateUser(string provider, int port, string username, string password, bool boolIsSLLEnable);

        #endregion
    }
}
