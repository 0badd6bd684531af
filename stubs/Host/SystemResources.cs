// Stand-in for the platform's system resources (the platform's styles): none.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App1.Host
{
    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
