/*
 * Declares asynchronous calls that list Meeting records, save one together with a second id, and
 * delete one by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App1
{
    public interface MeetingIRestService
    {
        Task<List<Meeting>> RefreshDataAsync();

        Task SaveMeetingAsync(Meeting item, int secondId);

        Task DeleteMeetingAsync(string id);
    }
}
