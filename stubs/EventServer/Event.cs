// Stand-in event server: an event (congress) as the data file holds it.
namespace EventServer
{
    public class Event
    {
        public int congressid { get; set; }
        public string congname { get; set; }
        public string venue { get; set; }
        public string city { get; set; }
        public bool active { get; set; }
    }
}
