// Stand-in event server: an attendee as the data file holds him, with the 6-character mask of
// what he shares (name, occupation, profession, scientific title, email, phone).
namespace EventServer
{
    public class Attendee
    {
        public long contactid { get; set; }
        public string fname { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string occupation { get; set; }
        public string profession { get; set; }
        public string scientific_title { get; set; }
        public bool crmcontact { get; set; }
        public bool noprefs { get; set; }
        public string mask { get; set; }
    }
}
