// Stands in for the maker's logging: errors are appended to a log file in the Logs folder of the
// settings folder; the log files are packed into a zip archive for the developers.
using System;
using System.IO;
using System.IO.Compression;
using SelsaRen.Common.Misc;

namespace SelsaRen.Common.Logging
{
    public static class Logger
    {
        public static string Folder => Path.Combine(SettingsFile.Folder, "Logs");

        public static void Exception(Exception exception)
        {
            Directory.CreateDirectory(Folder);
            File.AppendAllText(Path.Combine(Folder, "addin.log"), $"{DateTime.UtcNow:o} {exception}{Environment.NewLine}");
        }
    }

    public static class LogFilesCollector
    {
        public static void PackLogFiles()
        {
            Directory.CreateDirectory(Logger.Folder);
            string archive = Path.Combine(SettingsFile.Folder, $"Logs-{DateTime.Now:yyyyMMdd-HHmmss}.zip");
            if (File.Exists(archive))
                File.Delete(archive);
            ZipFile.CreateFromDirectory(Logger.Folder, archive);
            Console.WriteLine($"Log files packed: {Directory.GetFiles(Logger.Folder).Length} into {archive}");
        }
    }
}
