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

		public Task<List<Meeting>> GetTasksAsync()
		{
            Debug.WriteLine("JSON tried 2");
            return restService.RefreshDataAsync();
		}

		public Task SaveTaskAsync(Meeting item,int secondId)
		{
			return restService.SaveTodoItemAsync(item,secondId);
		}

		public Task DeleteTaskAsync(Meeting item)
		{
			return restService.DeleteTodoItemAsync(item.id.ToString());
		}
	}
}
