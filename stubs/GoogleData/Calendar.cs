// Stand-in for the feed, entry and query types of Google.GData.Calendar of the Google Data API for .NET, which
// no registry serves (Google retired the GData calendar service): only what the calendar's Google sync uses.
using System;
using System.Collections.Generic;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Calendar
{
    /// <summary>
    /// Plain property holders for the calendar and event feeds, entries and queries; each entry's
    /// Copy builds a new entry, lets CopyTo carry over the shared Atom fields and mark the copy not
    /// dirty, then copies its own fields, cloning nested elements such as Location, Times,
    /// Participants, Reminder, Recurrence and Status rather than sharing them.
    /// </summary>
    public class CalendarQuery
    {
        public Uri Uri { get; set; }
    }

    public class EventQuery
    {
        public Uri Uri { get; set; }
    }

    public class CalendarFeed : AtomFeed
    {
        internal CalendarFeed(Uri uriBase, IService service)
            : base(uriBase, service)
        {
        }
    }

    public class EventFeed : AtomFeed
    {
        internal EventFeed(Uri uriBase, IService service)
            : base(uriBase, service)
        {
        }

        /// <summary>When the calendar last changed.</summary>
        public DateTime Updated { get; internal set; }
    }

    public class CalendarEntry : AtomEntry
    {
        public CalendarEntry()
        {
            Summary = new AtomTextConstruct();
        }

        public AtomTextConstruct Summary { get; private set; }
        public string TimeZone { get; set; }
        public Where Location { get; set; }
        public bool Hidden { get; set; }
        public string Color { get; set; }
        public bool Selected { get; set; }

        internal override AtomEntry Copy()
        {
            CalendarEntry copy = new CalendarEntry();
            CopyTo(copy);
            copy.Summary.Text = Summary.Text;
            copy.TimeZone = TimeZone;
            copy.Location = Location != null ? Location.Copy() : null;
            copy.Hidden = Hidden;
            copy.Color = Color;
            copy.Selected = Selected;
            return copy;
        }
    }

    public class EventEntry : AtomEntry
    {
        public class EventStatus
        {
            public string Value { get; set; }
        }

        public EventEntry()
        {
            Content = new AtomContent();
            Times = new List<When>();
            Locations = new List<Where>();
            Participants = new List<Who>();
        }

        public AtomContent Content { get; private set; }
        public Recurrence Recurrence { get; set; }
        public List<When> Times { get; private set; }
        public Reminder Reminder { get; set; }
        public List<Where> Locations { get; private set; }
        public List<Who> Participants { get; private set; }

        /// <summary>gd:eventStatus, set by the service: confirmed, or canceled once deleted.</summary>
        public EventStatus Status { get; internal set; }

        /// <summary>The event's id within its calendar: the last segment of its Id.</summary>
        public string EventId
        {
            get
            {
                if (Id == null || Id.AbsoluteUri == null)
                    return null;
                return Id.AbsoluteUri.Substring(Id.AbsoluteUri.LastIndexOf('/') + 1);
            }
        }

        internal override AtomEntry Copy()
        {
            EventEntry copy = new EventEntry();
            CopyTo(copy);
            copy.Content.Content = Content.Content;
            copy.Recurrence = Recurrence != null ? Recurrence.Copy() : null;
            copy.Times.AddRange(Times.ConvertAll(time => time.Copy()));
            copy.Reminder = Reminder != null ? Reminder.Copy() : null;
            copy.Locations.AddRange(Locations.ConvertAll(location => location.Copy()));
            copy.Participants.AddRange(Participants.ConvertAll(participant => participant.Copy()));
            copy.Status = Status != null ? new EventStatus { Value = Status.Value } : null;
            return copy;
        }
    }
}
