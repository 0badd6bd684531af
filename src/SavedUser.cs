/*
 * Holds the user record that is saved to and read from local storage as JSON through
 * Newtonsoft.Json, with the property names serving as the JSON keys. dublicateCurrentUser fills
 * the record from User.
 */
using System.Collections.Generic;

namespace App1
{
    public class SavedUser
    {
        public long id { get; set; }
        public string fname { get; set; }
        public string ocupation { get; set; }
        public string profession { get; set; }
        public string scientific_title { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public bool scanned { get; set; }
        public bool validated { get; set; }
        public string validationPin { get; set; }
        public bool confirmed { get; set; }
        public bool setprefs { get; set; }
        public bool crmcontact { get; set; }
        public bool noprefs { get; set; }
        public Dictionary<string, bool> shareDictionary { get; set; }
        public string shareInfo { get; set; }
        public List<Conference> myActiveConfs { get; set; }

        public SavedUser()
        {

        }

        /// <summary>
        /// Takes the id from the static User.id and the other fields from User.Instance, leaving
        /// shareInfo, myActiveConfs, crmcontact and noprefs unchanged. shareDictionary is assigned
        /// by reference, so both objects share the same dictionary.
        /// </summary>
        public void dublicateCurrentUser()
        {
            id = User.id;
            fname = User.Instance.fname;
            ocupation = User.Instance.ocupation;
            profession = User.Instance.profession;
            scientific_title = User.Instance.scientific_title;
            email = User.Instance.email;
            phone = User.Instance.phone;
            scanned = User.Instance.scanned;
            validated = User.Instance.validated;
            setprefs = User.Instance.setprefs;
            confirmed = User.Instance.confirmed;
            validationPin = User.Instance.validationPin;
            shareDictionary = User.Instance.shareDictionary;
        }
    }
}
