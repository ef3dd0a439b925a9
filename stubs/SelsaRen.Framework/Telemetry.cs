// Stands in for the maker's telemetry: feature clicks are recorded in telemetry.log beside the
// add-in's settings file, nothing is sent anywhere.
using System;
using System.IO;
using SelsaRen.Common.Misc;

namespace SelsaRen.Common.ReactiveTelemetry
{
    public class Telemetry
    {
        public static Telemetry Instance { get; } = new Telemetry();

        private string m_licenseState;

        public bool Started { get; private set; }

        private string FilePath { get; set; }

        public void Initialize(string licenseState, SettingsFile options)
        {
            m_licenseState = licenseState;
            FilePath = Path.Combine(Path.GetDirectoryName(options.FilePath), "telemetry.log");
        }

        public void Start(bool upload)
        {
            // No upload here: the stand-in only records.
            Started = true;
            Console.WriteLine("Telemetry started");
        }

        public void Stop()
        {
            Started = false;
            Console.WriteLine("Telemetry stopped");
        }

        public void FeatureClick(string area, string feature)
        {
            if (!Started)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.AppendAllText(FilePath, $"{DateTime.UtcNow:o}\t{m_licenseState}\t{area}\t{feature}{Environment.NewLine}");
            Console.WriteLine($"Telemetry: {area}.{feature}");
        }
    }
}
