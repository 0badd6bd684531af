/*
 * Holds one contact's details as settable properties with lowercase names; the constructor sets
 * only contactid.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace App1
{
    public class Contact
    {
        public long contactid { get; set; }
        public string fname { get; set; }
        public string fname_en { get; set; }
        public string occupation { get; set; }
        public string profession { get; set; }
        public string scientific_title { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public bool crmcontact { get; set; }
        public bool noprefs { get; set; }
        public string sharedInfo { get; set; }
        public Int32 confid { get; set; }
        /// <summary>
        /// Typed as a Xamarin.Forms Binding rather than a plain value.
        /// </summary>
        public Binding isMeetMe { get; set; }


        /// <summary>
        /// The int id widens implicitly to the long contactid.
        /// </summary>
        public Contact(int id)
        {
            contactid = id;
        }

    }


}
