// Stand-in for the Windows registry and log collection: scales are kept in memory, logs are zipped.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen
{
    public class SecondScreenService
    {
        private readonly Dictionary<(uint, int, uint), int> scales = new Dictionary<(uint, int, uint), int>();

        public static SecondScreenService Current { get; } = new SecondScreenService();

        public void ChangeScaleRegistry(uint adapterIdLowPart, int adapterIdHighPart, uint targetId, int scale)
        {
            scales[(adapterIdLowPart, adapterIdHighPart, targetId)] = scale;
            Log.Write($"adapter {adapterIdLowPart}:{adapterIdHighPart}, target {targetId}, scale = {scale}");
        }

        public Task CollectLogsAsync()
        {
            Log.Write("(+)");
            return Task.Run(() =>
            {
                var archivePath = Log.FolderPath + ".zip";
                File.Delete(archivePath);
                ZipFile.CreateFromDirectory(Log.FolderPath, archivePath);
                Log.Write("archivePath = " + archivePath);
            });
        }
    }
}
