using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;

using Xamarin.Forms;


namespace App1
{
    public class AcquaintanceItemManager
    {
        AcquaintanceIRestService restService;

        public AcquaintanceItemManager(AcquaintanceIRestService service)
        {
            restService = service;
            Debug.WriteLine("JSON tried 1");
        }

        public Task<List<Contact>> GetTasksAsync(int id,int meetid,string pin)
        {
            Debug.WriteLine("JSON tried 2");
            return restService.RefreshDataAsync(id,meetid,pin);
        }

        public Task SaveTaskAsync(Contact item)
        {
            return restService.SaveTodoItemAsync(item);
        }

        public Task DeleteTaskAsync(Contact item)
        {
            return restService.DeleteTodoItemAsync(item.contactid.ToString());
        }

    }
}
