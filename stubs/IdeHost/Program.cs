// Stands in for the IDE (Visual Studio / SQL Server Management Studio): its command line names the
// theme, the server connection and object-explorer node, and the menu commands to run.
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using SelsaRen.Common.Extensibility;
using SelsaRen.Common.Extensibility.Enums;
using SelsaRen.Common.MsSQL.Db;

namespace IdeHost
{
    static class Program
    {
        const string Usage = "usage: IdeHost.exe [--theme T] [--change-theme T] [--server S --database D [--login L] [--password P]"
            + " [--auth Windows|SqlPassword|ActiveDirectoryIntegrated|...] [--node Database|None]"
            + " [--azure-client-id ID] [--azure-redirect-url URL]] [--run CAPTION]...";

        static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            var commands = new List<string>();
            for (int i = 0; i < args.Length; i += 2)
            {
                if (!args[i].StartsWith("--") || i + 1 == args.Length)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                if (args[i] == "--run")
                    commands.Add(args[i + 1]);
                else
                    options[args[i].Substring(2)] = args[i + 1];
            }

            var ide = new Ide();
            ide.ShowMainWindow(Option(options, "theme", Theme.VisualStudio2013Blue));
            if (options.ContainsKey("change-theme"))
                ide.ChangeTheme(Option(options, "change-theme", Theme.VisualStudio2013Blue));

            if (options.ContainsKey("server"))
            {
                string auth = Value(options, "auth", "Windows");
                var connection = new MsSQLConnectionInfo
                {
                    ServerName = options["server"],
                    DatabaseName = Value(options, "database", ""),
                    Login = Value(options, "login", ""),
                    Password = Value(options, "password", ""),
                    TrustedConnection = auth == "Windows",
                    AuthenticationMethod = auth == "Windows"
                        ? SqlAuthenticationMethod.NotSpecified
                        : (SqlAuthenticationMethod)Enum.Parse(typeof(SqlAuthenticationMethod), auth),
                };
                connection.AzureInteractive.ClientId = Value(options, "azure-client-id", "");
                connection.AzureInteractive.RedirectUrl = Value(options, "azure-redirect-url", "");
                EFCurrentSession session = ide.ConnectServer(connection);
                ide.SelectNode(connection.DatabaseName, Option(options, "node", ServerObjectType.Database), session);
            }

            int failed = 0;
            foreach (string caption in commands)
                if (!ide.RunCommand(caption))
                    failed++;

            ide.QueryClose();
            ide.Shutdown();
            return failed == 0 ? 0 : 1;
        }

        static string Value(Dictionary<string, string> options, string name, string fallback) =>
            options.TryGetValue(name, out string value) ? value : fallback;

        static T Option<T>(Dictionary<string, string> options, string name, T fallback) where T : struct =>
            options.TryGetValue(name, out string value) ? (T)Enum.Parse(typeof(T), value) : fallback;
    }
}
