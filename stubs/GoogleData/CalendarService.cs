// Stand-in for Google.GData.Calendar.CalendarService of the Google Data API for .NET, which no registry serves:
// Google retired the GData calendar service and its ClientLogin sign-in. This one is a small calendar server kept
// in memory for the program's run. It keeps the calendars and events it is given, per signed-in user; assigns their
// ids, edit URIs, Published and Updated times; answers the owned-calendars feed, a calendar's events feed (filtered
// by updated-min / updated-max) and one event's URI; inserts (one entry, or a batch feed posted to a batch URI) and
// deletes. Addresses have the GData calendar form, under https://www.google.com/calendar/feeds/:
//   default/owncalendars/full               the user's own calendars (query; insert a CalendarEntry)
//   default/calendars/{calendarId}          a calendar's Id (delete)
//   default/owncalendars/full/{calendarId}  a calendar's edit URI (delete)
//   {calendar}/private/full                 a calendar's events (query; insert an EventEntry)
//   {calendar}/private/full/batch           batch URI (insert an AtomFeed of entries with BatchData)
//   {calendar}/private/full/{eventId}       an event's edit URI (query, delete)
//   {calendar}/events/{eventId}             an event's Id (query, delete)
// where {calendar} is "default" (the user's primary calendar) or a calendar id from the owned-calendars feed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Google.GData.Client;

namespace Google.GData.Calendar
{
    public class CalendarService : IService
    {
        private const string Host = "www.google.com";
        private const string FeedsPath = "/calendar/feeds/";
        private const string FeedsUri = "https://" + Host + FeedsPath;
        private const string Primary = "default";
        private const string Confirmed = "http://schemas.google.com/g/2005#event.confirmed";
        private const string Canceled = "http://schemas.google.com/g/2005#event.canceled";

        private class Calendar
        {
            public string Key;
            public CalendarEntry Entry;   // null for the primary calendar
            public List<EventEntry> Events = new List<EventEntry>();
            public DateTime Updated;
        }

        private readonly object sync = new object();
        // user name -> calendar key ("default" or calendar id) -> calendar
        private readonly Dictionary<string, Dictionary<string, Calendar>> accounts =
            new Dictionary<string, Dictionary<string, Calendar>>(StringComparer.OrdinalIgnoreCase);
        private NetworkCredential credentials;

        // The application name went to Google with the sign-in; nothing here needs it.
        public CalendarService(string applicationName)
        {
        }

        /// <summary>Stand-in for the ClientLogin sign-in: keeps the credentials; later requests act as that user.</summary>
        public void setUserCredentials(string username, string password)
        {
            lock (sync)
            {
                // The password is kept but never checked; GData's ClientLogin rejected wrong
                // credentials with an InvalidCredentialsException.
                credentials = new NetworkCredential(username, password);
            }
        }

        public CalendarFeed Query(CalendarQuery feedQuery)
        {
            lock (sync)
            {
                string[] path = Path(feedQuery.Uri);
                if (!IsOwnCalendars(path))
                    throw new ArgumentException("Not the owned-calendars feed: " + feedQuery.Uri);

                CalendarFeed feed = new CalendarFeed(feedQuery.Uri, this);
                foreach (Calendar calendar in Account().Values)
                {
                    if (calendar.Entry != null)
                        feed.Entries.Add(calendar.Entry.Copy());
                }
                return feed;
            }
        }

        public EventFeed Query(EventQuery feedQuery)
        {
            lock (sync)
            {
                string[] path = Path(feedQuery.Uri);
                Calendar calendar = FindCalendar(path[0]);
                EventFeed feed = new EventFeed(feedQuery.Uri, this);
                feed.Updated = calendar.Updated;

                if (IsEventsFeed(path))
                {
                    // Query parameters other than updated-min and updated-max are ignored here.
                    // The GData calendar feed also honoured others, such as start-min, start-max
                    // and max-results.
                    DateTime? updatedMin = DateParameter(feedQuery.Uri, "updated-min");
                    DateTime? updatedMax = DateParameter(feedQuery.Uri, "updated-max");
                    foreach (EventEntry entry in calendar.Events)
                    {
                        // As GData did, deleted (canceled) events come only with updated-min; updated-max is exclusive.
                        bool inRange = updatedMin.HasValue ? entry.Updated >= updatedMin.Value : entry.Status.Value != Canceled;
                        if (inRange && (!updatedMax.HasValue || entry.Updated < updatedMax.Value))
                            feed.Entries.Add(entry.Copy());
                    }
                }
                else
                {
                    feed.Entries.Add(FindEvent(calendar, feedQuery.Uri.AbsoluteUri).Copy());
                }
                return feed;
            }
        }

        /// <summary>
        /// Inserts a CalendarEntry at the owned-calendars feed, an EventEntry at a calendar's events feed, or runs
        /// the batch an AtomFeed holds at a calendar's batch URI. Returns the entry (or feed of entries) as kept.
        /// A batch entry whose operation fails is left out of the returned feed; the others are done.
        /// </summary>
        public T Insert<T>(Uri feedUri, T entry) where T : class
        {
            lock (sync)
            {
                string[] path = Path(feedUri);
                AtomFeed batch = entry as AtomFeed;
                CalendarEntry calendarEntry = entry as CalendarEntry;
                EventEntry eventEntry = entry as EventEntry;

                if (batch != null && IsBatch(path))
                    return RunBatch(FindCalendar(path[0]), feedUri, batch) as T;
                if (calendarEntry != null && IsOwnCalendars(path))
                    return AddCalendar(calendarEntry).Copy() as T;
                if (eventEntry != null && IsEventsFeed(path))
                    return AddEvent(FindCalendar(path[0]), eventEntry).Copy() as T;
                throw new ArgumentException("Cannot insert a " + typeof(T).Name + " at " + feedUri);
            }
        }

        /// <summary>Deletes an owned calendar (by its Id or edit URI), or an event (by its edit URI or Id).</summary>
        public void Delete(Uri uriTarget)
        {
            lock (sync)
            {
                string[] path = Path(uriTarget);
                bool calendarId = path.Length == 3 && path[0] == Primary && path[1] == "calendars";
                bool calendarEditUri = path.Length == 4 && IsOwnCalendars(new[] { path[0], path[1], path[2] });
                if (calendarId || calendarEditUri)
                {
                    string id = path[path.Length - 1];
                    if (id == Primary || !Account().Remove(id))
                        throw new ArgumentException("No such calendar: " + uriTarget);
                    return;
                }
                Calendar calendar = FindCalendar(path[0]);
                DeleteEvent(calendar, FindEvent(calendar, uriTarget.AbsoluteUri));
            }
        }

        private AtomFeed RunBatch(Calendar calendar, Uri batchUri, AtomFeed batch)
        {
            AtomFeed result = new AtomFeed(batchUri, this);
            foreach (AtomEntry item in batch.Entries)
            {
                EventEntry entry = item as EventEntry;
                if (entry == null || entry.BatchData == null)
                    continue;
                try
                {
                    switch (entry.BatchData.Type)
                    {
                        case GDataBatchOperationType.insert:
                            result.Entries.Add(AddEvent(calendar, entry).Copy());
                            break;
                        case GDataBatchOperationType.update:
                            result.Entries.Add(UpdateEvent(calendar, entry).Copy());
                            break;
                        case GDataBatchOperationType.delete:
                            result.Entries.Add(DeleteEvent(calendar, FindEvent(calendar, EntryUri(entry))).Copy());
                            break;
                    }
                }
                catch (ArgumentException)
                {
                    // That entry's operation failed (no such event); the batch goes on, as GData's did.
                }
            }
            return result;
        }

        private CalendarEntry AddCalendar(CalendarEntry entry)
        {
            string id = Guid.NewGuid().ToString("N");
            CalendarEntry kept = (CalendarEntry)entry.Copy();
            kept.Id = new AtomId(FeedsUri + Primary + "/calendars/" + id);
            kept.EditUri = new AtomUri(FeedsUri + Primary + "/owncalendars/full/" + id);
            kept.Published = kept.Updated = DateTime.Now;
            Account().Add(id, new Calendar { Key = id, Entry = kept, Updated = kept.Updated });
            return kept;
        }

        private EventEntry AddEvent(Calendar calendar, EventEntry entry)
        {
            string id = Guid.NewGuid().ToString("N");
            EventEntry kept = (EventEntry)entry.Copy();
            kept.BatchData = null;
            kept.Id = new AtomId(FeedsUri + calendar.Key + "/events/" + id);
            kept.EditUri = new AtomUri(FeedsUri + calendar.Key + "/private/full/" + id);
            kept.Status = new EventEntry.EventStatus { Value = Confirmed };
            kept.Published = kept.Updated = calendar.Updated = DateTime.Now;
            calendar.Events.Add(kept);
            return kept;
        }

        private EventEntry UpdateEvent(Calendar calendar, EventEntry entry)
        {
            EventEntry old = FindEvent(calendar, EntryUri(entry));
            EventEntry kept = (EventEntry)entry.Copy();
            kept.BatchData = null;
            kept.Id = old.Id;
            kept.EditUri = old.EditUri;
            kept.Status = old.Status;
            kept.Published = old.Published;
            kept.Updated = calendar.Updated = DateTime.Now;
            calendar.Events[calendar.Events.IndexOf(old)] = kept;
            return kept;
        }

        private EventEntry DeleteEvent(Calendar calendar, EventEntry kept)
        {
            // Kept as canceled, so that a feed asked with updated-min tells the deletion.
            kept.Status.Value = Canceled;
            kept.Updated = calendar.Updated = DateTime.Now;
            return kept;
        }

        private static string EntryUri(AtomEntry entry)
        {
            if (entry.EditUri != null)
                return entry.EditUri.Content;
            return entry.Id != null ? entry.Id.AbsoluteUri : null;
        }

        /// <summary>The (not deleted) event that an edit URI or Id names in that calendar.</summary>
        private EventEntry FindEvent(Calendar calendar, string uri)
        {
            Uri address;
            string[] path = Uri.TryCreate(uri, UriKind.Absolute, out address) ? Path(address) : new string[0];
            bool editUri = path.Length == 4 && path[1] == "private" && path[2] == "full";
            bool id = path.Length == 3 && path[1] == "events";
            if ((editUri || id) && path[0] == calendar.Key)
            {
                string eventId = path[path.Length - 1];
                foreach (EventEntry entry in calendar.Events)
                {
                    if (entry.EventId == eventId && entry.Status.Value != Canceled)
                        return entry;
                }
            }
            // A missing event or calendar throws ArgumentException here, where the GData service
            // reported such request errors as a GDataRequestException.
            throw new ArgumentException("No such event: " + uri);
        }

        private Calendar FindCalendar(string key)
        {
            Calendar calendar;
            if (!Account().TryGetValue(key, out calendar))
                throw new ArgumentException("No such calendar: " + key);
            return calendar;
        }

        /// <summary>The signed-in user's calendars; the primary one exists from the first request on.</summary>
        private Dictionary<string, Calendar> Account()
        {
            if (credentials == null || string.IsNullOrEmpty(credentials.UserName))
                throw new InvalidOperationException("Not signed in: setUserCredentials was not called.");

            Dictionary<string, Calendar> calendars;
            if (!accounts.TryGetValue(credentials.UserName, out calendars))
            {
                calendars = new Dictionary<string, Calendar>();
                calendars.Add(Primary, new Calendar { Key = Primary, Updated = DateTime.Now });
                accounts.Add(credentials.UserName, calendars);
            }
            return calendars;
        }

        private static bool IsOwnCalendars(string[] path)
        {
            return path.Length == 3 && path[0] == Primary && path[1] == "owncalendars" && path[2] == "full";
        }

        private static bool IsEventsFeed(string[] path)
        {
            return path.Length == 3 && path[1] == "private" && path[2] == "full";
        }

        private static bool IsBatch(string[] path)
        {
            return path.Length == 4 && path[1] == "private" && path[2] == "full" && path[3] == "batch";
        }

        /// <summary>The path segments after /calendar/feeds/.</summary>
        private static string[] Path(Uri uri)
        {
            if (uri == null || (uri.Scheme != "http" && uri.Scheme != "https") || uri.Host != Host
                || !uri.AbsolutePath.StartsWith(FeedsPath))
                throw new ArgumentException("Not a calendar feed address: " + uri);

            string[] path = uri.AbsolutePath.Substring(FeedsPath.Length).TrimEnd('/').Split('/');
            for (int i = 0; i < path.Length; i++)
                path[i] = Uri.UnescapeDataString(path[i]);
            return path;
        }

        /// <summary>A date query parameter, as "yyyy-MM-dd" or an RFC 3339 date-time; null when absent.</summary>
        private static DateTime? DateParameter(Uri uri, string name)
        {
            foreach (string pair in uri.Query.TrimStart('?').Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0 && Uri.UnescapeDataString(pair.Substring(0, equals)) == name)
                    return DateTime.Parse(Uri.UnescapeDataString(pair.Substring(equals + 1)), CultureInfo.InvariantCulture);
            }
            return null;
        }
    }
}
