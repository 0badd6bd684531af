/*
 * Declares asynchronous calls that fetch Contact lists by id, meeting id and pin, save one
 * Contact, and delete one by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App1
{
    public interface AcquaintanceIRestService
    {
        Task<List<Contact>> RefreshDataAsync(int id, int meetid, string pin);

        Task SaveAcquaintanceAsync(Contact item);

        Task DeleteAcquaintanceAsync(string id);
    }
}
