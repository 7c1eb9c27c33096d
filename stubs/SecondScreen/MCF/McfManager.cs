// Stand-in for the multi-control framework: keeps whether it is initialized.
using System.Threading.Tasks;
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.MCF
{
    public class McfManager
    {
        public static McfManager Current { get; } = new McfManager();

        public bool IsInitialized { get; private set; }

        public Task Initialize()
        {
            Log.Write("(+)");
            IsInitialized = true;
            return Task.CompletedTask;
        }

        public void Deinitialize()
        {
            Log.Write("(+)");
            IsInitialized = false;
        }

        public void StartAdvertisement() => Log.Write("(+)");
    }
}
