// Stands in for the maker's framework: settings kept as "name=value" lines in files of a
// settings folder (SELSAREN_SETTINGS_DIR, else the user's local application data).
using System;
using System.Collections.Generic;
using System.IO;

namespace SelsaRen.Common.Misc
{
    public abstract class SettingsFile
    {
        private readonly string m_fileName;
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        protected SettingsFile(string fileName)
        {
            m_fileName = fileName;
        }

        public static string Folder =>
            Environment.GetEnvironmentVariable("SELSAREN_SETTINGS_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelsaRen");

        public string FilePath => Path.Combine(Folder, m_fileName);

        public void Load()
        {
            m_values.Clear();
            if (!File.Exists(FilePath))
                return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    m_values[line.Substring(0, equals)] = line.Substring(equals + 1);
            }
        }

        protected void Save()
        {
            Directory.CreateDirectory(Folder);
            var lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in m_values)
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }

        protected string Get(string name) => m_values.TryGetValue(name, out string value) ? value : string.Empty;

        protected void Set(string name, string value) => m_values[name] = value ?? string.Empty;
    }

    public class ProductInfo
    {
        public static ProductInfo Instance { get; } = new ProductInfo();

        public SelsaRen.Activation.SelsaRenProductId ProductId { get; private set; }
        public System.Version Version { get; private set; }

        public void Initialize(SelsaRen.Activation.SelsaRenProductId productId, System.Version version)
        {
            ProductId = productId;
            Version = version;
        }
    }
}

namespace SelsaRen.Common.DependencyExplorer
{
    public class AppSettings : SelsaRen.Common.Misc.SettingsFile
    {
        public static AppSettings Instance { get; } = new AppSettings();

        private AppSettings() : base("DependencyExplorer.settings") { }
    }
}

namespace SelsaRen.Analyze
{
    public class AnalyzeAppOptions : SelsaRen.Common.Misc.SettingsFile
    {
        public static AnalyzeAppOptions Instance { get; } = new AnalyzeAppOptions();

        private AnalyzeAppOptions() : base("Analyze.settings") { }

        public string AzureInteractiveClientId
        {
            get => Get("AzureInteractiveClientId");
            set => Set("AzureInteractiveClientId", value);
        }

        public string AzureInteractiveRedirectUrl
        {
            get => Get("AzureInteractiveRedirectUrl");
            set => Set("AzureInteractiveRedirectUrl", value);
        }

        public void SaveUpdaterOptions() => Save();
    }

    public class AnalyzeThemeHelper
    {
        public AnalyzeThemeHelper(string themeName)
        {
            ThemeName = themeName;
        }

        public string ThemeName { get; }
    }
}
