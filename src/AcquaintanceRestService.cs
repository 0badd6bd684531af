/*
 * Fetches, posts and deletes contacts over HTTP against Constants.MainURL, with one HttpClient
 * shared by all calls. Fetch and save build an encrypted, URL-encoded userid token from a
 * comma-joined string ending in the current UTC time, using the EncryptionInterface resolved
 * through DependencyService. Delete sends the contact id as is. A non-success status code is not
 * raised as an error, while exceptions from the requests reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Diagnostics;
using System.Threading.Tasks;
using App1;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net;


namespace App1
{
    public class AcquaintanceRestService : AcquaintanceIRestService
    {
        HttpClient client;
        public List<Contact> Items { get; private set; }
        public List<Contact> acquaintances { get; private set; }

        public AcquaintanceRestService()
        {
            Debug.WriteLine("JSON tried First");
            // One client is created per service instance and reused, and this User-Agent header
            // goes out with every request it sends.
            client = new HttpClient();
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");

        }

        public async Task<List<Contact>> RefreshDataAsync(int id,int meetid,String pin)
        {
            Debug.WriteLine("JSON tried 3");
            Items = new List<Contact>();

            // Both lists are reset on every refresh, so a non-success status returns an empty list
            // rather than the previous result.
            acquaintances = new List<Contact>();

            // The token has the form id,pin,timestamp, and the "s" format gives a sortable
            // yyyy-MM-ddTHH:mm:ss time.
            string toEncrypt = id + "," + pin + "," + DateTime.UtcNow.ToString("s");
            string encrypted = DependencyService.Get<EncryptionInterface>().Encrypt(toEncrypt, Constants.InvPassPhrase, Constants.InvSaltValue, "", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);
            // The encrypted text is placed in a query string, so any reserved characters in it
            // must be escaped.
            String encoded = WebUtility.UrlEncode(encrypted);

            string urlToSend = string.Format(Constants.MainURL + "getUser&userid={0}", encoded);
            var uri = new Uri(urlToSend);
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // A JSON body of null deserializes to null, which is then returned to the
                    // caller.
                    acquaintances = JsonConvert.DeserializeObject<List<Contact>>(content);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("JSON tried exception");
                throw;
            }

            return acquaintances;
        }

        public async Task SaveAcquaintanceAsync(Contact item)
        {

            // Save takes the id from the static User.id and has no pin, so its token is
            // id,timestamp.
            string toEncrypt = User.id + "," + DateTime.UtcNow.ToString("s");
            string encrypted = DependencyService.Get<EncryptionInterface>().Encrypt(toEncrypt, Constants.InvPassPhrase, Constants.InvSaltValue, "", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);
            String encoded = WebUtility.UrlEncode(encrypted);
            string FullUri = Constants.MainURL + "setAcquaintance&userid={0}";
            var uri = new Uri(string.Format(FullUri, encoded));
            try
            {
                var json = JsonConvert.SerializeObject(item);
                // The contact is posted as a UTF-8 JSON body.
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(uri, content);
                if (response.IsSuccessStatusCode)
                {
                    Debug.WriteLine("Send successfull");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task DeleteAcquaintanceAsync(string id)
        {
            // The id goes into the query as given, without encryption or URL-encoding.
            var uri = new Uri(string.Format(Constants.MainURL + "deleteAcquaintance&id={0}", id));
            try
            {
                var response = await client.DeleteAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                }
            }

            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
