// The head's app information: the version from the app assembly and a first-run marker file.
using System.IO;
using System.Reflection;
using ZalroVel.Services;

namespace ZalroVel.Head.Services
{
    public class InfoService : IInfoService
    {
        private readonly string marker;
        private bool? firstRun;

        public InfoService(string dataFolder)
        {
            marker = Path.Combine(dataFolder, "installed");
        }

        /// <summary>The app assembly's AssemblyInformationalVersion (the product version).</summary>
        public string GetVersion() =>
            typeof(App).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? typeof(App).Assembly.GetName().Version?.ToString();

        /// <summary>True for this start when the data folder had no marker yet; the marker is then
        /// written, so later starts answer false.</summary>
        public bool IsFirstRun()
        {
            if (firstRun == null)
            {
                firstRun = !File.Exists(marker);
                if (firstRun.Value) File.WriteAllText(marker, "");
            }
            return firstRun.Value;
        }
    }
}
