using System.Collections.Generic;
using System.Threading.Tasks;

namespace App1
{
    public interface MeetingIRestService
    {
        Task<List<Meeting>> RefreshDataAsync();

        Task SaveTodoItemAsync(Meeting item, int secondId);

        Task DeleteTodoItemAsync(string id);
    }
}
