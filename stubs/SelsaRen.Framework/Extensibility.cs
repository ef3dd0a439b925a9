// Stands in for the maker's framework: the add-in base class (Wrapper), its menu items, the
// object explorer selection and the loader through which the IDE package drives the add-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using SelsaRen.Activation;
using SelsaRen.Common.Extensibility.Enums;
using SelsaRen.Common.MsSQL.Db;

namespace SelsaRen.Common.Extensibility.Enums
{
    public enum IDE { SSMS, VisualStudio }

    public enum ServerObjectType { None, Database }

    public enum Theme { Office2013, VisualStudio2013Dark, VisualStudio2013Blue }
}

namespace SelsaRen.Common.Extensibility
{
    public interface ILocalServiceProvider
    {
        object GetServiceLocal(Type serviceType);
    }

    public class Item
    {
        public static readonly Item SEPARATOR = new Item("-");

        private readonly Action<Item> m_click;

        public Item(string caption) : this(caption, null, null) { }

        public Item(string caption, string icon, Action<Item> click)
        {
            Caption = caption;
            Icon = icon;
            m_click = click;
        }

        public string Caption { get; }
        public string Icon { get; }
        public List<Item> Items { get; } = new List<Item>();
        public bool Visible { get; set; } = true;

        public event EventHandler OnQueryStatus;

        internal void QueryStatus()
        {
            OnQueryStatus?.Invoke(this, EventArgs.Empty);
        }

        internal void Click()
        {
            m_click?.Invoke(this);
        }
    }

    public class EFCurrentSession
    {
        public EFCurrentSession(MsSQLConnectionInfo session)
        {
            Session = session;
        }

        public MsSQLConnectionInfo Session { get; }
    }

    public class SQLNode
    {
        public string Name { get; set; }
        public EFCurrentSession Session { get; set; }
        public ServerObjectType ObjType { get; set; }
    }

    public class ObjectExplorer
    {
        public SQLNode SelectedSQLNode { get; internal set; }
        public ServerObjectType SelectedNodeType => SelectedSQLNode?.ObjType ?? ServerObjectType.None;
    }

    public abstract class Wrapper
    {
        public abstract Guid CmdSetGuid { get; }
        public abstract Guid WrapperGuid { get; }
        public abstract SelsaRenProductId ProductId { get; }
        public abstract uint ProductSupportedIde { get; }
        public abstract System.Version ProductVersion { get; }

        public event Action<Theme> OnThemeChanged;
        public event Action OnShutdown;
        public event Action OnMainWindowShow;
        public event Action<EFCurrentSession> OnServerConnect;

        public List<Item> Menu { get; } = new List<Item>();
        public List<Item> NodeMenu { get; } = new List<Item>();
        public IWin32Window MainWindow => null;
        public Theme Theme { get; private set; }
        public IDE IDE { get; internal set; }
        public System.Version Version { get; internal set; }
        public string CompanyName => "SelsaRen";
        public ObjectExplorer ObjectExplorer { get; } = new ObjectExplorer();
        public string AzureInteractiveClientId { get; set; }
        public string AzureInteractiveRedirectUrl { get; set; }
        public bool NeedMvoCheck { get; set; } = true;

        public abstract void Initialize();

        protected abstract void InitializeMenuInternal();

        internal void InitializeMenu() => InitializeMenuInternal();

        internal void RaiseMainWindowShow(Theme theme)
        {
            Theme = theme;
            OnMainWindowShow?.Invoke();
        }

        internal void RaiseThemeChanged(Theme theme)
        {
            Theme = theme;
            OnThemeChanged?.Invoke(theme);
        }

        internal void RaiseServerConnect(EFCurrentSession session) => OnServerConnect?.Invoke(session);

        internal void RaiseShutdown() => OnShutdown?.Invoke();
    }

    /// <summary>Joins an add-in to the IDE: the package creates it, the IDE drives it.</summary>
    public class VsPackageLoader
    {
        /// <summary>Raised once a package has initialized its add-in, for the IDE to take over.</summary>
        public static event Action<VsPackageLoader> Loaded;

        public Wrapper Wrapper { get; private set; }

        /// <summary>The IDE's services are not reached through the provider here: the IDE stand-in drives the loader.</summary>
        public void InitializeLoader(ILocalServiceProvider provider, Wrapper wrapper, IDE ide)
        {
            Wrapper = wrapper;
            wrapper.IDE = ide;
            wrapper.Version = Assembly.GetEntryAssembly()?.GetName().Version;
            wrapper.Initialize();
            wrapper.InitializeMenu();
            Loaded?.Invoke(this);
        }

        public void QueryCloseLoader(out bool canClose)
        {
            canClose = true;
        }

        public void OnToolWindowCreated(object window)
        {
            // The add-in opens no tool window of its own.
        }

        public void ShowMainWindow(Theme theme) => Wrapper.RaiseMainWindowShow(theme);

        public void ChangeTheme(Theme theme) => Wrapper.RaiseThemeChanged(theme);

        public void ConnectServer(EFCurrentSession session) => Wrapper.RaiseServerConnect(session);

        public void SelectNode(SQLNode node) => Wrapper.ObjectExplorer.SelectedSQLNode = node;

        public void Shutdown() => Wrapper.RaiseShutdown();

        /// <summary>Finds a command by caption in the menu and the node menu.</summary>
        public Item FindCommand(string caption) => Find(Wrapper.Menu, caption) ?? Find(Wrapper.NodeMenu, caption);

        /// <summary>Asks the command's status as the IDE does before it shows the command; runs it if visible.</summary>
        public bool Run(Item item)
        {
            item.QueryStatus();
            if (!item.Visible)
                return false;
            item.Click();
            return true;
        }

        private static Item Find(List<Item> items, string caption)
        {
            foreach (Item item in items)
            {
                if (item.Caption == caption)
                    return item;
                Item found = Find(item.Items, caption);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
