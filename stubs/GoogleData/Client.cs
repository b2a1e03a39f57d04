// Stand-in for Google.GData.Client of the Google Data API for .NET, which no registry serves (Google retired
// the GData calendar service): the Atom feed and entry types the calendar's Google sync uses, and no more.
using System;
using System.Collections.Generic;

namespace Google.GData.Client
{
    /// <summary>A service that feeds belong to (Google.GData.Calendar.CalendarService here).</summary>
    public interface IService
    {
    }

    public class AtomFeed
    {
        // The feed's address and service; a feed built to be posted to a batch URI needs neither here.
        public AtomFeed(Uri uriBase, IService service)
        {
            Entries = new List<AtomEntry>();
        }

        public List<AtomEntry> Entries { get; private set; }
    }

    public class AtomEntry
    {
        // True for an entry built by the caller, false for one as the service handed it out.
        private bool dirty = true;

        public AtomEntry()
        {
            Title = new AtomTextConstruct();
            ExtensionElements = new List<object>();
        }

        public AtomTextConstruct Title { get; private set; }
        public AtomId Id { get; set; }
        public AtomUri EditUri { get; set; }
        public DateTime Updated { get; internal set; }
        public DateTime Published { get; internal set; }
        public List<object> ExtensionElements { get; private set; }
        public GDataBatchEntryData BatchData { get; set; }

        public bool IsDirty()
        {
            return dirty;
        }

        /// <summary>A copy of the entry, so that changing what the service keeps or hands out changes nothing else.</summary>
        internal virtual AtomEntry Copy()
        {
            AtomEntry copy = new AtomEntry();
            CopyTo(copy);
            return copy;
        }

        internal void CopyTo(AtomEntry copy)
        {
            copy.dirty = false;
            copy.Title.Text = Title.Text;
            copy.Id = Id;
            copy.EditUri = EditUri;
            copy.Updated = Updated;
            copy.Published = Published;
            foreach (object element in ExtensionElements)
            {
                Google.GData.Extensions.ExtendedProperty property = element as Google.GData.Extensions.ExtendedProperty;
                copy.ExtensionElements.Add(property != null ? property.Copy() : element);
            }
        }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public class AtomContent
    {
        public string Content { get; set; }
    }

    public class AtomUri
    {
        public AtomUri(string uri)
        {
            Content = uri;
        }

        public string Content { get; private set; }

        public override string ToString()
        {
            return Content;
        }
    }

    public class AtomId
    {
        public AtomId(string link)
        {
            Uri = new AtomUri(link);
        }

        public AtomUri Uri { get; private set; }

        public string AbsoluteUri
        {
            get { return Uri.Content; }
        }
    }

    public enum GDataBatchOperationType
    {
        insert,
        update,
        delete
    }

    public class GDataBatchEntryData
    {
        public GDataBatchEntryData(string id, GDataBatchOperationType type)
        {
            Id = id;
            Type = type;
        }

        internal string Id { get; private set; }
        internal GDataBatchOperationType Type { get; private set; }
    }
}
