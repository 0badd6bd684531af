/*
 * Keeps the app's list of conferences and contacts as JSON text in files under a RalbevoMeetMe
 * folder in PCLStorage local storage, and supplies fixed user and meeting data. The add methods
 * take a list from the caller, append to it when no entry matches, serialize the whole list and
 * hand it to PCLStorage, which overwrites the file. The Get methods go the other way: PCLRead
 * reads the file synchronously through ReadFile and turns any failure into an empty string, and
 * the result is deserialized into a list that is never null. A write with one list replaces the
 * file's whole content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;
using PCLStorage;

namespace App1
{
    public class DataHandler
    {
        public DataHandler()
        {

        }
        /// <summary>
        /// Fills the static User.id and the fields of User.Instance with fixed values; nothing is
        /// read from storage.
        /// </summary>
        public void GetCurrentUser()
        {
            //Simulated dat for testing purpouses
            User.id = 1;

            User.Instance.firstname = "name";
            User.Instance.lastname = "lastname";
            User.Instance.ocupation = "occupation";
            User.Instance.profession = "profession";
            User.Instance.scientific_title = "scientific title";
            User.Instance.email = "email@email.com";
            User.Instance.phone = "6912 123456";
        
        }
        /// <summary>
        /// Adds a conference only when no entry has this congressid; if one exists, nothing is
        /// changed and nothing is written.
        /// </summary>
        public async Task AddConfIfNotExists(int confid, String confTitle, List<Conference> confs)
        {
            // When confs is not null, myConfs is the same list object, so the Add below also
            // changes the caller's list.
            List<Conference> myConfs = confs ?? new List<Conference>();
            Conference conf = myConfs.Find(c => c.congressid == confid);
            if (conf == null)
            {
                myConfs.Add(new Conference(confid, confTitle));
                string jsonConfs = JsonConvert.SerializeObject(myConfs);
                await PCLStorage(jsonConfs, "conferences.txt");
            }
        }
        /// <summary>
        /// Despite the name, the duplicate test compares the conference title with congname, not a
        /// date or id, so two conferences with different ids but the same title count as one.
        /// </summary>
        public async Task AddConfByDate(int confid, String confTitle, List<Conference> confs)
        {
            List<Conference> myConfs = confs ?? new List<Conference>();
            Conference conf = myConfs.Find(c => c.congname.Equals(confTitle));
            if (conf == null)
            {
                myConfs.Add(new Conference(confid, confTitle));
                string jsonConfs = JsonConvert.SerializeObject(myConfs);
                await PCLStorage(jsonConfs, "conferences.txt");
            }
        }
        /// <summary>
        /// Updates or appends one contact, keyed on both contactid and confid, then always rewrites
        /// contacts.txt with the whole list, even when nothing changed.
        /// </summary>
        public async Task AddContactIfNotExist(int confid, Contact c, List<Contact> conts)
        {
            List<Contact> myConts = conts ?? new List<Contact>();
            long contactid = c.contactid;
            // newCont is used only as a flag: its contactid is set to c's id when a match was
            // updated, and c is appended only while that flag reads 0.
            Contact newCont = new Contact(0);
            // The same contactid under another confid does not match here, so one person met at
            // two conferences is stored as two entries.
            Contact existing = myConts.FirstOrDefault(x => x.contactid == contactid && x.confid == confid);
            if (existing != null)
            {
                // On a match the stored entry's fields are overwritten from c, but the stored
                // object itself is kept in the list.
                existing.fname = c.fname;
                existing.email = c.email;
                existing.phone = c.phone;
                existing.occupation = c.occupation;
                existing.profession = c.profession;
                existing.scientific_title = c.scientific_title;
                newCont.contactid = c.contactid;
            }
            if (newCont.contactid==0)
            {
                // c gets the conference id before it is stored, so later lookups by contactid and
                // confid can find it.
                c.confid = confid;
                myConts.Add(c);
            }

            string jsonContacts = JsonConvert.SerializeObject(myConts);
            await PCLStorage(jsonContacts, "contacts.txt");
        }
        /// <summary>
        /// Reads conferences.txt through PCLRead; a missing or unreadable file comes back as an
        /// empty string.
        /// </summary>
        public List<Conference> GetMyConferences()
        {
            List<Conference> myConfs;
            // This path includes the folder name because PCLStorage writes its files inside
            // RalbevoMeetMe under local storage.
            string confRead = PCLRead("RalbevoMeetMe/conferences.txt");
            myConfs = JsonConvert.DeserializeObject<List<Conference>>(confRead);
            // Any null result from deserialization is replaced by an empty list, so callers never
            // receive null.
            if (myConfs == null)
            {
                myConfs = new List<Conference>();
            }
            return myConfs;
        }
        public List<Contact> GetMyAcquaintances()
        {
            List<Contact> myConts;
            // Same path rule as for conferences: the folder name is part of the path, because
            // PCLRead starts from the local storage root.
            string contRead = PCLRead("RalbevoMeetMe/contacts.txt");
            myConts = JsonConvert.DeserializeObject<List<Contact>>(contRead);
            if (myConts == null)
            {
                myConts = new List<Contact>();
            }
            return myConts;
        }

        /// <summary>
        /// Writes text to a file inside RalbevoMeetMe. The folder is created on first use, and any
        /// earlier file of that name is replaced completely.
        /// </summary>
        public async Task PCLStorage(string toWrite, string fileToWrite)
        {

            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe",
                CreationCollisionOption.OpenIfExists);
            IFile file = await folder.CreateFileAsync(fileToWrite,
                CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(toWrite);
        }
        /// <summary>
        /// Blocks until the file is read and returns its text; the path is relative to the local
        /// storage root. Any exception, for example a missing file, is swallowed and an empty
        /// string is returned.
        /// </summary>
        public string PCLRead(string filename)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;



            try
            {
                // Result waits synchronously for the async lookup; a failure surfaces wrapped in
                // an AggregateException, which the catch below also handles.
                IFile file = rootFolder.GetFileAsync(filename).Result;
                return ReadFile(file, filename).Result;
            }
            catch { return ""; }

        }
        /// <summary>
        /// The filename argument is not used; only f is read.
        /// </summary>
        public async Task<string> ReadFile(IFile f, string filename)
        {
            // Task.Run unwraps the inner Task<string>, and ConfigureAwait(false) lets the
            // continuation run without going back to the calling context, which PCLRead keeps
            // blocked while it waits on Result.
            String s = await Task.Run(() => f.ReadAllTextAsync()).ConfigureAwait(false);

            return s;
        }

        /// <summary>
        /// Returns a fixed set of 40 meetings built in code, grouped by first constructor argument
        /// 1 to 4 (10, 15, 5 and 10 entries); nothing is read from storage.
        /// </summary>
        public List<Meeting> GetMyMeetings()
        {
           
            List<Meeting> myMeets = new List<Meeting>();
            //Simulated data for testing purpouses

            #region Meeting ConfID = 1
            Meeting m2 = new Meeting(1, 2);
            Meeting m3 = new Meeting(1, 3);
            Meeting m4 = new Meeting(1, 4);
            Meeting m5 = new Meeting(1, 5);
            Meeting m10 = new Meeting(1, 10);
            Meeting m12 = new Meeting(1, 12);
            Meeting m11 = new Meeting(1, 11);
            Meeting m7 = new Meeting(1, 7);
            Meeting m19 = new Meeting(1, 19);
            Meeting m6 = new Meeting(1, 6);


            #endregion
            #region Meeting ConfID = 2
            Meeting m21 = new Meeting(2, 1);
            Meeting m22 = new Meeting(2, 2);
            Meeting m23 = new Meeting(2, 3);
            Meeting m24 = new Meeting(2, 4);
            Meeting m25 = new Meeting(2, 5);
            Meeting m26 = new Meeting(2, 6);
            Meeting m27 = new Meeting(2, 7);
            Meeting m28 = new Meeting(2, 8);
            Meeting m29 = new Meeting(2, 9);
            Meeting m212 = new Meeting(2, 12);
            Meeting m210 = new Meeting(2, 10);
            Meeting m211 = new Meeting(2, 11);
            Meeting m213 = new Meeting(2, 13);
            Meeting m214 = new Meeting(2, 14);
            Meeting m215 = new Meeting(2, 15);
            #endregion
            #region Meeting ConfID = 3
            Meeting m32 = new Meeting(3, 2);
            Meeting m312 = new Meeting(3, 12);
            Meeting m313 = new Meeting(3, 13);
            Meeting m314 = new Meeting(3, 14);
            Meeting m315 = new Meeting(3, 15);
            #endregion
            #region Meeting ConfID = 4
            Meeting m42 = new Meeting(4, 2);
            Meeting m44 = new Meeting(4, 4);
            Meeting m45 = new Meeting(4, 5);
            Meeting m46 = new Meeting(4, 6);
            Meeting m47 = new Meeting(4, 7);
            Meeting m48 = new Meeting(4, 8);
            Meeting m49 = new Meeting(4, 9);
            Meeting m411 = new Meeting(4, 11);
            Meeting m414 = new Meeting(4, 14);
            Meeting m415 = new Meeting(4, 15);
            #endregion
            // The list keeps this insertion order, which is not sorted by second argument (for
            // example 12 comes before 11, and 19 before 6).
            myMeets.Add(m2);
            myMeets.Add(m3);
            myMeets.Add(m4);
            myMeets.Add(m5);
            myMeets.Add(m10);
            myMeets.Add(m12);
            myMeets.Add(m11);
            myMeets.Add(m7);
            myMeets.Add(m19);
            myMeets.Add(m6);

            myMeets.Add(m21);
            myMeets.Add(m22);
            myMeets.Add(m23);
            myMeets.Add(m24);
            myMeets.Add(m25);
            myMeets.Add(m26);
            myMeets.Add(m27);
            myMeets.Add(m28);
            myMeets.Add(m29);
            myMeets.Add(m212);
            myMeets.Add(m210);
            myMeets.Add(m211);
            myMeets.Add(m213);
            myMeets.Add(m214);
            myMeets.Add(m215);

            myMeets.Add(m32);
            myMeets.Add(m312);
            myMeets.Add(m313);
            myMeets.Add(m314);
            myMeets.Add(m315);


            myMeets.Add(m42);
            myMeets.Add(m44);
            myMeets.Add(m45);
            myMeets.Add(m46);
            myMeets.Add(m47);
            myMeets.Add(m48);
            myMeets.Add(m49);
            myMeets.Add(m411);
            myMeets.Add(m414);
            myMeets.Add(m415);

            return myMeets;
        }
    }
}
