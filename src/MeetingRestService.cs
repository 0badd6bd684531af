/*
 * HTTP client for the meeting endpoints under Constants.MainURL, using one shared HttpClient with
 * a fixed User-Agent header. Listing and saving send a token: the user id and the current UTC time
 * joined by a comma, encrypted through the platform EncryptionInterface from DependencyService,
 * then URL-encoded into the query. Bodies are JSON via Newtonsoft, and request exceptions are
 * rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace App1
{
	public class MeetingRestService : MeetingIRestService
	{
		HttpClient client;

		public List<Meeting> Items { get; private set; }

        public List<Meeting> meetings { get; private set; }

		public MeetingRestService()
		{
            Debug.WriteLine("JSON tried First");
            client = new HttpClient();
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");
		}

		public async Task<List<Meeting>> RefreshDataAsync()
		{
            Debug.WriteLine("JSON tried 3");
			Items = new List<Meeting>();
            meetings = new List<Meeting>();

            //encryption part
            var toEncrypt = User.id + "," + DateTime.UtcNow.ToString("s");

            var encrypted = DependencyService.Get<EncryptionInterface>().Encrypt(toEncrypt,Constants.InvPassPhrase,Constants.InvSaltValue,"",Constants.PasswordIterations,Constants.InitVector,Constants.KeySize);
            // URL encoding keeps characters in the encrypted text that are reserved in URLs from
            // breaking the query string.
            var encoded = WebUtility.UrlEncode(encrypted);

            var urlToSend = string.Format(Constants.MainURL+"getvenues&token={0}",encoded);
            var uri = new Uri(urlToSend);

            try
            {
                var response = await client.GetAsync(uri);
                // On a non-success status the freshly created empty list is returned. A body of
                // the JSON literal null makes DeserializeObject return null.
                if (response.IsSuccessStatusCode)
				{ 
					var content = await response.Content.ReadAsStringAsync();
					meetings = JsonConvert.DeserializeObject<List<Meeting>>(content);
                }
                
			}
			catch (Exception ex)
			{
                Debug.WriteLine("JSON tried exception");
                throw;
            }

			return meetings;
		}

		public async Task SaveMeetingAsync(Meeting item, int secondId)
		{
            //encryption part
            var toEncrypt = User.id + "," + DateTime.UtcNow.ToString("s");

            var encrypted = DependencyService.Get<EncryptionInterface>().Encrypt(toEncrypt, Constants.InvPassPhrase, Constants.InvSaltValue, "", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);
            var encoded = WebUtility.UrlEncode(encrypted);

            // The encrypted token goes in the userid parameter and secondId in secondid, while the
            // meeting itself travels as a UTF-8 JSON body.
            string FullUri = Constants.MainURL + "setmeeting&userid={0}&secondid={1}";
            var uri = new Uri(string.Format(FullUri, encoded,secondId));
            try
            {
                var json = JsonConvert.SerializeObject(item);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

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

		public async Task DeleteMeetingAsync(string id)
		{
			// Unlike the other two calls, this request carries no token, only the id in the query.
			var uri = new Uri(string.Format(Constants.MainURL + "deletemeeting&id={0}", id));

			try
			{
				var response = await client.DeleteAsync(uri);

				if (response.IsSuccessStatusCode)
				{}
			}
			catch (Exception ex)
			{ throw; }
		}
	}
}
