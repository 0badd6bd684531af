// Stand-in event server: attendees, events and registrations from the data file it ships; what
// the app sends (meetings, share masks, acquaintances) and the mails it would send, in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace EventServer
{
    public class Store
    {
        static readonly string[] Shareable = { "fname", "occupation", "profession", "scientific_title", "email", "phone" };

        readonly List<Attendee> attendees;
        readonly List<Event> events;
        readonly Dictionary<long, List<int>> registrations;
        readonly ILogger<Store> log;
        long lastId;

        public List<JObject> Meetings { get; } = new List<JObject>();
        public Dictionary<long, List<JObject>> Acquaintances { get; } = new Dictionary<long, List<JObject>>();
        public List<Mail> Outbox { get; } = new List<Mail>();

        public Store(ILogger<Store> log)
        {
            this.log = log;
            using var reader = new StreamReader(typeof(Store).Assembly.GetManifestResourceStream("EventServer.data.json"));
            JObject data = JObject.Parse(reader.ReadToEnd());
            attendees = data["attendees"].ToObject<List<Attendee>>();
            events = data["events"].ToObject<List<Event>>();
            registrations = data["registrations"].ToObject<Dictionary<long, List<int>>>();
        }

        public Attendee Find(string id)
        {
            return long.TryParse(id, out long contactid) ? attendees.Find(a => a.contactid == contactid) : null;
        }

        List<int> EventsOf(Attendee a) => registrations.TryGetValue(a.contactid, out var ids) ? ids : new List<int>();

        public List<Event> ActiveEvents(string id)
        {
            Attendee a = Find(id);
            return a == null ? new List<Event>() : events.Where(e => e.active && EventsOf(a).Contains(e.congressid)).ToList();
        }

        /// <summary>
        /// The attendee's fields that the mask lets out; contactid and noprefs always.
        /// </summary>
        static JObject Profile(Attendee a, string mask)
        {
            var profile = new JObject { ["contactid"] = a.contactid, ["noprefs"] = a.noprefs };
            string[] values = { a.fname, a.occupation, a.profession, a.scientific_title, a.email, a.phone };
            for (int i = 0; i < Shareable.Length; i++)
                if (mask[i] == '1')
                    profile[Shareable[i]] = values[i];
            return profile;
        }

        /// <summary>
        /// Sign-in by badge; with a pin, the pin is mailed to the attendee as well.
        /// </summary>
        public string Login(string id, string pin)
        {
            Attendee a = Find(id);
            if (a == null)
                return "not found";
            if (ActiveEvents(id).Count == 0)
                return "no active congress";
            if (pin != null)
            {
                var mail = new Mail(a.email, "Your MeetMe validation pin", "Your validation pin is " + pin);
                Outbox.Add(mail);
                log.LogInformation("Mail to {To}: {Body}", mail.To, mail.Body);
            }
            JObject profile = Profile(a, "111111");
            profile["crmcontact"] = a.crmcontact;
            return profile.ToString();
        }

        public string Meet(string id, string mid, string cid)
        {
            if (Find(mid) == null)
                return "not found";
            foreach (string congress in (cid ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                AddMeeting(id, mid, new JObject { ["conferenceId"] = int.Parse(congress), ["meetingDate"] = DateTime.UtcNow });
            return "ok";
        }

        /// <summary>
        /// What attendee mid shares, or contactid 0 when he is unknown or in none of the events
        /// listed in cid.
        /// </summary>
        public JObject Shared(string mid, string cid)
        {
            Attendee a = Find(mid);
            var listed = (cid ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            if (a == null || (listed.Count > 0 && !listed.Intersect(EventsOf(a)).Any()))
                return new JObject { ["contactid"] = 0 };
            return Profile(a, a.mask);
        }

        public string SetMask(string id, string info)
        {
            if (info == null || info.Length != Shareable.Length || info.Any(c => c != '0' && c != '1'))
                return "error";
            Find(id).mask = info;
            return "ok";
        }

        public string AddMeeting(string id, string secondid, JObject meeting)
        {
            meeting["id"] = ++lastId;
            meeting["currentUserId"] = long.Parse(id);
            meeting["secondUserId"] = long.Parse(secondid);
            Meetings.Add(meeting);
            return "ok";
        }

        public JArray MeetingsOf(string id) => new JArray(Meetings.Where(m => (string)m["currentUserId"] == id));

        public string DeleteMeeting(string id) => Meetings.RemoveAll(m => (string)m["id"] == id) > 0 ? "ok" : "not found";

        public JArray AcquaintancesOf(string id) => new JArray(Acquaintances.GetValueOrDefault(long.Parse(id)) ?? new List<JObject>());

        public string AddAcquaintance(string id, JObject contact)
        {
            long owner = long.Parse(id);
            if (!Acquaintances.ContainsKey(owner))
                Acquaintances[owner] = new List<JObject>();
            Acquaintances[owner].Add(contact);
            return "ok";
        }

        public string DeleteAcquaintance(string id)
        {
            int removed = Acquaintances.Values.Sum(list => list.RemoveAll(c => (string)c["contactid"] == id));
            return removed > 0 ? "ok" : "not found";
        }
    }
}
