/*
 * Thin pass-through from callers to a MeetingIRestService, adding only debug output.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace App1
{
	public class MeetingItemManager
	{
		MeetingIRestService restService;

		public MeetingItemManager (MeetingIRestService service)
		{
			restService = service;
            Debug.WriteLine("JSON tried 1");
        }

		public Task<List<Meeting>> GetMeetingsAsync()
		{
            Debug.WriteLine("JSON tried 2");
            return restService.RefreshDataAsync();
		}

		public Task SaveMeetingAsync(Meeting item,int secondId)
		{
			return restService.SaveMeetingAsync(item,secondId);
		}

		/// <summary>
		/// Only the meeting's id reaches the service, converted to its decimal string form.
		/// </summary>
		public Task DeleteMeetingAsync(Meeting item)
		{
			return restService.DeleteMeetingAsync(item.id.ToString());
		}
	}
}
