// Stands in for the IDE (Visual Studio / SQL Server Management Studio) that loads 002's package:
// it creates and initializes the package, raises the IDE's events, selects an object-explorer
// node, runs menu commands by caption, asks QueryClose, and prints what each step did.
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using SelsaRen.Common.Extensibility;
using SelsaRen.Common.Extensibility.Enums;
using SelsaRen.Common.MsSQL.Db;
using SelsaRen.SelsaRenAnalyze_Package;

namespace IdeHost
{
    public class Ide
    {
        public Ide()
        {
            VsPackageLoader.Loaded += OnLoaded;
            try
            {
                Package = new SelsaRenAnalyze_InstPackage();
                // IVsPackage.SetSite needs WPF, which does not run here; SetSite calls Initialize.
                typeof(Microsoft.VisualStudio.Shell.Package)
                    .GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Package, null);
            }
            finally
            {
                VsPackageLoader.Loaded -= OnLoaded;
            }
            Console.WriteLine("Package initialized: " + Loader.Wrapper.GetType().FullName);
            PrintMenu("Menu", Loader.Wrapper.Menu, "  ");
            PrintMenu("Node menu", Loader.Wrapper.NodeMenu, "  ");
        }

        public SelsaRenAnalyze_InstPackage Package { get; }
        public VsPackageLoader Loader { get; private set; }

        public void ShowMainWindow(Theme theme)
        {
            Console.WriteLine("Main window shown, theme " + theme);
            Loader.ShowMainWindow(theme);
        }

        public void ChangeTheme(Theme theme)
        {
            Console.WriteLine("Theme changed to " + theme);
            Loader.ChangeTheme(theme);
        }

        public EFCurrentSession ConnectServer(MsSQLConnectionInfo connection)
        {
            Console.WriteLine($"Server connected: {connection.ServerName} ({connection.AuthenticationMethod})");
            var session = new EFCurrentSession(connection);
            Loader.ConnectServer(session);
            return session;
        }

        public void SelectNode(string name, ServerObjectType type, EFCurrentSession session)
        {
            Console.WriteLine($"Node selected: {type} '{name}'");
            Loader.SelectNode(new SQLNode { Name = name, ObjType = type, Session = session });
        }

        /// <summary>Runs a menu command by caption; false when there is no such command or it is hidden.</summary>
        public bool RunCommand(string caption)
        {
            Item item = Loader.FindCommand(caption);
            if (item == null)
            {
                Console.WriteLine($"Command '{caption}': not found");
                return false;
            }
            Console.WriteLine($"Command '{caption}'");
            bool ran = Loader.Run(item);
            if (!ran)
                Console.WriteLine($"Command '{caption}': hidden, not run");
            return ran;
        }

        public bool QueryClose()
        {
            ((IVsPackage)Package).QueryClose(out int canClose);
            Console.WriteLine("QueryClose: " + (canClose != 0 ? "can close" : "cannot close"));
            return canClose != 0;
        }

        public void Shutdown()
        {
            Console.WriteLine("Shutdown");
            Loader.Shutdown();
        }

        private void OnLoaded(VsPackageLoader loader)
        {
            Loader = loader;
        }

        private static void PrintMenu(string title, List<Item> items, string indent)
        {
            if (title != null)
                Console.WriteLine(title + ":");
            foreach (Item item in items)
            {
                Console.WriteLine(indent + item.Caption + (item.Icon == null ? "" : "  (icon " + item.Icon + ")"));
                PrintMenu(null, item.Items, indent + "  ");
            }
        }
    }
}
