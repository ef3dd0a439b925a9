// Stands in for the maker's updater. No update server here: the newest version is read from a
// local file that the environment variable SELSAREN_UPDATE_FILE names.
using System;
using System.IO;
using System.Windows.Forms;
using SelsaRen.Activation;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI.Forms;

namespace SelsaRen.Updater
{
    public static class ProductUpdater
    {
        private static string SourceFile => Environment.GetEnvironmentVariable("SELSAREN_UPDATE_FILE");

        public static void CheckForUpdates(IWin32Window owner, ActivationManager manager)
        {
            if (string.IsNullOrEmpty(SourceFile) || !File.Exists(SourceFile))
                throw new FileNotFoundException("No update source: SELSAREN_UPDATE_FILE names no file.", SourceFile);

            Version installed = ProductInfo.Instance.Version;
            Version offered = Version.Parse(File.ReadAllText(SourceFile).Trim());
            MetroMessage.Info(owner, offered > installed
                ? $"Update available: {ProductInfo.Instance.ProductId} {offered} (installed {installed})"
                : $"{ProductInfo.Instance.ProductId} {installed} is up to date");
        }

        public static void ManageUpdates()
        {
            MetroMessage.Info(null, $"Updates: {ProductInfo.Instance.ProductId} {ProductInfo.Instance.Version}, source {SourceFile ?? "(none)"}");
        }
    }
}
