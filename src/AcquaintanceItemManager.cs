/*
 * Thin wrapper that hands contact fetch, save and delete calls to the injected
 * AcquaintanceIRestService and returns its tasks without awaiting them, so callers await the
 * service work directly.
 */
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

        public Task<List<Contact>> GetAcquaintancesAsync(int id,int meetid,string pin)
        {
            Debug.WriteLine("JSON tried 2");
            return restService.RefreshDataAsync(id,meetid,pin);
        }

        public Task SaveAcquaintanceAsync(Contact item)
        {
            return restService.SaveAcquaintanceAsync(item);
        }

        public Task DeleteAcquaintanceAsync(Contact item)
        {
            // The service deletes by an id string, so only the contact's contactid is sent,
            // converted with ToString.
            return restService.DeleteAcquaintanceAsync(item.contactid.ToString());
        }

    }
}
