/*
 * Holds a conference's id, name, venue and city; the two-argument constructor sets only the id and
 * name.
 */
using Newtonsoft.Json;


namespace App1
{
    public class Conference
    {
        public int congressid { get; set; }

        public string congname { get; set; }

        public string venue { get; set; }

        public string city { get; set; }


        public Conference()
        {
        }
        public Conference(int id, string title)
        {
            
            congressid = id;
            congname = title;
        }
    }
}
