using System;
using System.Collections.Generic;

namespace App1
{
    /// <summary>
    /// The attendee using the app: the badge id and the profile the server returned at sign-in.
    /// </summary>
    public class User
    {
        public static long id;
        public static User Instance = new User();

        public string fname { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string ocupation { get; set; }
        public string profession { get; set; }
        public string scientific_title { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string sharedInfo { get; set; }
        public bool scanned { get; set; }
        public bool validated { get; set; }
        public bool confirmed { get; set; }
        public bool setprefs { get; set; }
        public bool crmcontact { get; set; }
        public bool noprefs { get; set; }
        // "0" until a pin is made for this sign-in.
        public string validationPin { get; set; } = "0";
        public Dictionary<string, bool> shareDictionary { get; set; } = new Dictionary<string, bool>();

        static readonly Random random = new Random();

        /// <summary>
        /// A new four-digit validation pin.
        /// </summary>
        public static string CreatePin()
        {
            return random.Next(1000, 10000).ToString();
        }
    }
}
