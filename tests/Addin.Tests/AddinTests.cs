using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using IdeHost;
using Microsoft.Data.SqlClient;
using SelsaRen.Common.Extensibility;
using SelsaRen.Common.Extensibility.Enums;
using SelsaRen.Common.MsSQL.Db;
using SelsaRen.Common.ReactiveTelemetry;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Addin.Tests
{
    public class AddinTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "addin-tests-" + Guid.NewGuid().ToString("N"));
        private readonly TextWriter m_console = Console.Out;
        private readonly StringWriter m_out = new StringWriter();

        public AddinTests()
        {
            Directory.CreateDirectory(m_dir);
            Environment.SetEnvironmentVariable("SELSAREN_SETTINGS_DIR", m_dir);
            Environment.SetEnvironmentVariable("SELSAREN_ANALYZE_RECORD", Path.Combine(m_dir, "analyze.txt"));
            Console.SetOut(m_out);
        }

        public void Dispose()
        {
            Console.SetOut(m_console);
            Directory.Delete(m_dir, true);
        }

        private static string AddinFolder => Path.GetDirectoryName(typeof(SelsaRen.Analyze.Addin.Addin).Assembly.Location);

        private Ide Start()
        {
            var ide = new Ide();
            ide.ShowMainWindow(Theme.VisualStudio2013Blue);
            return ide;
        }

        private static EFCurrentSession Connect(Ide ide, string database, ServerObjectType type)
        {
            var connection = new MsSQLConnectionInfo
            {
                ServerName = "srv\\inst", DatabaseName = database, Login = "sa", Password = "p\"w",
                AuthenticationMethod = SqlAuthenticationMethod.SqlPassword,
            };
            EFCurrentSession session = ide.ConnectServer(connection);
            ide.SelectNode(database, type, session);
            return session;
        }

        private static string WaitForLines(string file, int count)
        {
            for (int i = 0; i < 200 && (!File.Exists(file) || File.ReadAllLines(file).Length < count); i++)
                Thread.Sleep(50);
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        [Fact]
        public void PackageStartsWithSettingsTelemetryAndMenus()
        {
            File.WriteAllText(Path.Combine(m_dir, "Analyze.settings"), "AzureInteractiveClientId=saved-id\n");

            Ide ide = Start();

            Wrapper addin = ide.Loader.Wrapper;
            Assert.Equal("saved-id", addin.AzureInteractiveClientId);
            Assert.True(Telemetry.Instance.Started);
            Assert.Equal(new[] { "Open SelsaRen Analyze", "Resources" }, addin.Menu.Select(i => i.Caption));
            Assert.Equal(new[] { "Help", "Send Logs to Developers", "Support", "Product Page", "-", "About", "Contact Us", "-",
                "Activate...", "Check for Updates", "Manage Updates" }, addin.Menu[1].Items.Select(i => i.Caption));
            Assert.Equal(new[] { "Show Dependencies" }, addin.NodeMenu.Select(i => i.Caption));
        }

        [Fact]
        public void ShowDependenciesIsVisibleOnDatabaseNodeOnly()
        {
            Ide ide = Start();
            EFCurrentSession session = Connect(ide, "Sales", ServerObjectType.None);

            Assert.False(ide.RunCommand("Show Dependencies"));
            ide.SelectNode("Sales", ServerObjectType.Database, session);
            Assert.True(ide.RunCommand("Show Dependencies"));
            Assert.Contains("[Sales]", WaitForLines(Path.Combine(m_dir, "analyze.txt"), 1));
        }

        [Fact]
        public void OpenStartsTheProgramBesideTheAddinOrWarns()
        {
            Ide ide = Start();

            ide.RunCommand("Open SelsaRen Analyze");
            Assert.Contains("SelsaRenAnalyze started with 0 arguments:", WaitForLines(Path.Combine(m_dir, "analyze.txt"), 1));

            string program = Path.Combine(AddinFolder, "SelsaRenAnalyze.exe");
            File.Move(program, program + ".away");
            try
            {
                ide.RunCommand("Open SelsaRen Analyze");
            }
            finally
            {
                File.Move(program + ".away", program);
            }
            Assert.Contains($"Warning: Can't find executable file in directory {AddinFolder}.", m_out.ToString());
        }

        [Fact]
        public void ShowDependenciesPassesTheNodesConnectionOrWarns()
        {
            Ide ide = Start();
            Connect(ide, "Sales", ServerObjectType.Database);

            ide.RunCommand("Show Dependencies");
            Assert.Contains("6 arguments: [srv\\inst] [Sales] [False] [sa] [p\"w] [SqlPassword]",
                WaitForLines(Path.Combine(m_dir, "analyze.txt"), 1));

            Connect(ide, "", ServerObjectType.Database);
            ide.RunCommand("Show Dependencies");
            Assert.Contains("Warning: Object explorer type error.", m_out.ToString());
        }

        [Fact]
        public void LinksOpenTheirAddresses()
        {
            string viewer = Path.Combine(m_dir, "viewer.sh");
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" >> " + Path.Combine(m_dir, "viewer.txt") + "\n");
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            Ide ide = Start();

            foreach (string caption in new[] { "Help", "Support", "Product Page", "Contact Us" })
                ide.RunCommand(caption);

            string opened = WaitForLines(Path.Combine(m_dir, "viewer.txt"), 4);
            Assert.Contains("https://knowledgebase.vendor.example/analyze-knowledgebase-table-contents/", opened);
            Assert.Contains("http://www.vendor.example/support/", opened);
            Assert.Contains("https://www.vendor.example/sql-tools-analyze.aspx", opened);
            Assert.Contains("http://www.vendor.example/contact/", opened);
        }

        [Fact]
        public void SendLogsPacksTheLogFiles()
        {
            Directory.CreateDirectory(Path.Combine(m_dir, "Logs"));
            File.WriteAllText(Path.Combine(m_dir, "Logs", "addin.log"), "a logged error");
            Ide ide = Start();

            ide.RunCommand("Send Logs to Developers");

            string archive = Directory.GetFiles(m_dir, "Logs-*.zip").Single();
            using (ZipArchive zip = ZipFile.OpenRead(archive))
                Assert.Equal(new[] { "addin.log" }, zip.Entries.Select(e => e.FullName));
        }

        [Fact]
        public void AboutAndActivateFindNoLicence()
        {
            Ide ide = Start();

            ide.RunCommand("About");
            ide.RunCommand("Activate...");

            string output = m_out.ToString();
            Assert.Contains("licence NotActivated, licences 0", output);
            Assert.Contains("Info: Activation: Analyze is not activated", output);
            Assert.DoesNotContain("already activated", output);
        }

        [Fact]
        public void CheckAndManageUpdatesReadTheLocalVersionFile()
        {
            string source = Path.Combine(m_dir, "version.txt");
            File.WriteAllText(source, "99.0");
            Environment.SetEnvironmentVariable("SELSAREN_UPDATE_FILE", source);
            Ide ide = Start();

            ide.RunCommand("Check for Updates");
            ide.RunCommand("Manage Updates");
            File.WriteAllText(source, "0.1");
            ide.RunCommand("Check for Updates");
            Environment.SetEnvironmentVariable("SELSAREN_UPDATE_FILE", null);
            ide.RunCommand("Check for Updates");

            string output = m_out.ToString();
            Assert.Contains("Info: Update available: Analyze 99.0 (installed 1.0.0.0)", output);
            Assert.Contains("Info: Updates: Analyze 1.0.0.0, source " + source, output);
            Assert.Contains("Info: Analyze 1.0.0.0 is up to date", output);
            Assert.Contains("Error: No update source", output);
        }

        [Fact]
        public void IdeEventsReachTheAddin()
        {
            Ide ide = Start();

            ide.ChangeTheme(Theme.VisualStudio2013Dark);
            var connection = new MsSQLConnectionInfo
            {
                ServerName = "srv", AuthenticationMethod = SqlAuthenticationMethod.ActiveDirectoryIntegrated,
            };
            connection.AzureInteractive.ClientId = "client-1";
            connection.AzureInteractive.RedirectUrl = "http://localhost/redirect";
            ide.ConnectServer(connection);
            bool canClose = ide.QueryClose();
            ide.Shutdown();

            Assert.Contains("Theme applied: Visual Studio 2013 Dark", m_out.ToString());
            Assert.Equal(new[] { "AzureInteractiveClientId=client-1", "AzureInteractiveRedirectUrl=http://localhost/redirect" },
                File.ReadAllLines(Path.Combine(m_dir, "Analyze.settings")));
            Assert.Equal("client-1", ide.Loader.Wrapper.AzureInteractiveClientId);
            Assert.True(canClose);
            Assert.False(Telemetry.Instance.Started);
        }
    }
}
