/*
 * Integrates the Analyze product into a host SQL IDE as an add-in. Initialize loads the settings,
 * starts telemetry and hooks the host's theme, shutdown and main-window events.
 * InitializeMenuInternal then builds a Launch item, a Resources submenu and an Object Explorer
 * node item. That node item is shown only for database nodes and passes the node's connection
 * details to the external SelsaRenAnalyze.exe. Once the main window is shown, server connections
 * are watched so that Azure tenant options found on a connection can be saved for later sessions.
 */
using SelsaRen.Activation;
using SelsaRen.Analyze.Addin.Properties;
using SelsaRen.Common.Extensibility;
using SelsaRen.Common.Extensibility.Enums;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Common.MsSQL.Db;
using SelsaRen.Common.ReactiveTelemetry;
using SelsaRen.Common.UI;
using SelsaRen.Common.UI.Classes;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Updater;
using Microsoft.Data.SqlClient;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using UI = SelsaRen.Common.UI;

namespace SelsaRen.Analyze.Addin
{
    public class Addin : Wrapper
    {
		#region Constants

		private const string CONTACT_US_URL = "http://www.vendor.example/contact/";
		private const string FORUM_LINK = "http://www.vendor.example/support/";
        private const string HELP_URL = "https://knowledgebase.vendor.example/analyze-knowledgebase-table-contents/";
        private const string PRODUCT_PAGE_URL = "https://www.vendor.example/sql-tools-analyze.aspx";

        #endregion Constants

        #region Properties

        /// <summary>
        /// Guid for addin command set used by options
        /// </summary>
        public override Guid CmdSetGuid { get; } = new Guid("6ABCC9AA-D28E-44F3-8268-3062F11FDC07");

        /// <summary>
        /// The GUID of the add-in.
        /// <remarks>
        /// This should be set uniquely for each add-in.
        /// </remarks>
        /// </summary>
        public override Guid WrapperGuid { get; } = new Guid("7B7F6BA8-FFD9-41F9-AD08-7768F5234A4B");

        /// <summary>
        /// Product identifier of the add-in
        /// </summary>
        public override SelsaRenProductId ProductId => SelsaRenProductId.Analyze;

        /// <summary>
        /// IDEs supported by the add-in
        /// </summary>
        public override uint ProductSupportedIde => 8188u;

        /// <summary>
        /// Version of the add-in
        /// </summary>
        public override System.Version ProductVersion => Assembly.GetExecutingAssembly().GetName().Version;

        #endregion Properties

        #region Fields

        /// <summary>
        /// Menu items are created in InitializeMenuInternal and stay null until the host calls it;
        /// each one is bound to the handler that its click invokes.
        /// </summary>
        private Item m_about, m_activate, m_checkForUpdates, m_updater, m_contactUs, m_dependencyExplorerCreator,
            m_help, m_launch, m_productPage, m_resources, m_sendLogs, m_supportCentar;

        /// <summary>
        /// The theme last passed to SetTheme, first set when the main window is shown;
        /// Addin_OnThemeChanged compares against it to skip reapplying an unchanged theme.
        /// </summary>
        private Theme m_theme;

        /// <summary>
        /// Raised with the session's connection info at the start of OnServerConnected, before the
        /// Azure tenant options are handled.
        /// </summary>
        private event Action<MsSQLConnectionInfo> EFServerConnected;

        #endregion Fields

        #region Override

        /// <summary>
        /// Initializes add-in
        /// </summary>
        public override void Initialize()
        {
            // Both settings stores are loaded first, because the telemetry setup just below
            // receives the AnalyzeAppOptions instance and the main-window handler later reads
            // Azure values from it.
            SelsaRen.Common.DependencyExplorer.AppSettings.Instance.Load();
			SelsaRen.Analyze.AnalyzeAppOptions.Instance.Load();

            //Initialize telemetry
            Telemetry.Instance.Initialize(ActivationManager.Instance().State.ToString(),
                SelsaRen.Analyze.AnalyzeAppOptions.Instance);
            Telemetry.Instance.Start(false);

            // Removing the handler before adding it keeps a single subscription, so the theme is
            // not applied twice if Initialize runs more than once.
            OnThemeChanged -= Addin_OnThemeChanged;
            OnThemeChanged += Addin_OnThemeChanged;
            SelsaRen.Common.Db.BaseConnection.MvoAddinCheck = true;
            OnShutdown += Addin_OnShutdown;
            OnMainWindowShow += Addin_OnMainWindowShow;
        }

        private void Addin_OnShutdown()
        {
            Telemetry.Instance.Stop();
        }

        /// <summary>
        /// Builds the name from the host IDE followed by its version string, with a ".log"
        /// extension.
        /// </summary>
        public string LogFileName()
        {
            return $"{GetIdeVersion()}.log";
        }

        protected override void InitializeMenuInternal()
        {
            // Product info is initialized before any menu item is created, so it is in place for
            // the activation, about and update handlers these items invoke.
            ProductInfo.Instance.Initialize(ProductId, Assembly.GetExecutingAssembly().GetName().Version);

            m_launch = new Item(Resources.Launch, UI.Icons.Run.Menu(), RunAnalyzeApplication);
            m_resources = new Item(Resources.ResourcesMenu);
            m_help = new Item(Resources.Hellp, UI.Icons.HelpOnline.RibbonSmall(), Help);
            m_sendLogs = new Item(Resources.SendLogs, UI.Icons.SendFeedback.RibbonSmall(), SendLogs);
            m_supportCentar = new Item(Resources.SupportCenter, UI.Icons.Subscribe.RibbonSmall(), SupportCentar);
            m_productPage = new Item(Resources.ProductPage, UI.Icons.ProductSite.RibbonSmall(), ProductPage);
            m_about = new Item(Resources.About, UI.Icons.None.RibbonSmall(), About);
            m_contactUs = new Item(Resources.ContactUs, UI.Icons.ContactSupport.RibbonSmall(), ContactUs);
            m_activate = new Item(Resources.Activate, UI.Icons.Activate.RibbonSmall(), ActivateClicked);
            m_checkForUpdates = new Item(Resources.CheckForUpdates, UI.Icons.UpToDate.RibbonSmall(), CheckForUpdates);
            m_updater = new Item(Resources.ManageUpdates, UI.Icons.ApexProgramUpdater.RibbonSmall(), ManageUpdates);

            // Only Launch and the Resources submenu go on the top-level menu; the remaining items
            // sit inside Resources, split into three groups by separators.
            Menu.Add(m_launch);
            Menu.Add(m_resources);

            m_resources.Items.Add(m_help);
            m_resources.Items.Add(m_sendLogs);
            m_resources.Items.Add(m_supportCentar);
            m_resources.Items.Add(m_productPage);
            m_resources.Items.Add(Item.SEPARATOR);
            m_resources.Items.Add(m_about);
            m_resources.Items.Add(m_contactUs);
            m_resources.Items.Add(Item.SEPARATOR);
            m_resources.Items.Add(m_activate);
            m_resources.Items.Add(m_checkForUpdates);
            m_resources.Items.Add(m_updater);

            m_dependencyExplorerCreator = new Item(
                Resources.ShowDependencies,
                UI.Icons.Dependencies.Small(backColor: UI.BackColorType.Transparent),
                ShowDependencies
            );

            // The dependency item is re-evaluated through OnQueryStatus each time the host queries
            // it, so its visibility follows the current Object Explorer selection.
            m_dependencyExplorerCreator.OnQueryStatus += OnQueryStatus;
            NodeMenu.Add(m_dependencyExplorerCreator);
        }

        #endregion Override

        #region Event handlers

        private void ActivateClicked(Item item)
        {
            // A valid license short-circuits to an info message, so the activation dialog is shown
            // only while unlicensed.
            if (ActivationManager.Instance().LicenseIsValid)
            {
                MetroMessage.Info(null, Resources.AlreadyActivated);
                return;
            }

            ActivationUI.ShowActivation(null, ActivationManager.Instance(), false);
        }

        private void About(Item item)
        {
            ActivationManager am = GetActivationManager();
            ActivationUI.ShowAbout(MainWindow, am, am.NumberOfLicenses);
        }

        /// <summary>
        /// Runs when the host's main window appears: it applies the current theme, subscribes to
        /// server connections and copies the saved Azure client id and redirect URL into the
        /// wrapper, so they are set before the first connection arrives.
        /// </summary>
        private void Addin_OnMainWindowShow()
        {
            m_theme = Theme;
            SetTheme(m_theme);
            OnServerConnect += OnServerConnected;

            // Connect provider specific properties to the wrapper interface properties
            AzureInteractiveClientId = SelsaRen.Analyze.AnalyzeAppOptions.Instance.AzureInteractiveClientId;
            AzureInteractiveRedirectUrl = SelsaRen.Analyze.AnalyzeAppOptions.Instance.AzureInteractiveRedirectUrl;

            // Initialize set BaseConnection.MvoAddinCheck to true; this clears the wrapper's
            // NeedMvoCheck once the window is shown.
            NeedMvoCheck = false;
        }

        private void Addin_OnThemeChanged(Theme theme)
        {
            if (m_theme == theme) return;

            m_theme = theme;
            SetTheme(m_theme);
        }

        private static bool CheckForInternetConnection()
        {
            try
            {
                Ping myPing = new Ping();
                PingReply reply = myPing.Send("8.8.8.8");

                return (reply.Status == IPStatus.Success);

            }
            catch (Exception)
            {
            }

            return false;
        }

		private void CheckForUpdates(Item item)
        {
			try
			{
                // Update failures are caught and shown as an exception message, so they do not
                // propagate into the host.
                ProductUpdater.CheckForUpdates(MainWindow, GetActivationManager());
            }
            catch (Exception ex)
			{
				MetroMessage.Exception(MainWindow, ex);
			}
        }

        private void ManageUpdates(Item item)
        {
			try
			{
                ProductUpdater.ManageUpdates();
            }
            catch (Exception ex)
            {
                MetroMessage.Exception(MainWindow, ex);
            }
        }

        private static bool CheckMailClient()
        {
            return String.Equals(Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Clients\\Mail", "", "none").ToString(),
                "Microsoft Outlook", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ShowHelp with a web address and a null parent opens the page outside the IDE; Help,
        /// ProductPage and SupportCentar work the same way with their own addresses.
        /// </summary>
        private void ContactUs(Item item)
        {
            System.Windows.Forms.Help.ShowHelp(null, CONTACT_US_URL);
        }

        private ActivationManager GetActivationManager()
        {
            return ActivationManager.Instance();
        }

        private string GetIdeVersion()
        {
            return IDE + Version.ToString();
        }

        private string GetLogsFolder()
        {
            string logFilesName = $"{CompanyName}\\{"SelsaRenAddinsLogs"}";
            return
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                , logFilesName);
        }

        private void Help(Item item)
        {
            System.Windows.Forms.Help.ShowHelp(null, HELP_URL);
        }

        private void MessageWarrning(string message)
        {
            MetroMessage.Warning(MainWindow, message, MessageBoxButtons.OK);
        }

        /// <summary>
        /// The item stays visible only when the selected Object Explorer node is a database. If the
        /// sender or ObjectExplorer is null, the method returns early and leaves visibility
        /// unchanged. In non-Visual Studio hosts, a null selected node or any exception while
        /// reading it hides the item.
        /// </summary>
        private void OnQueryStatus(object sender, EventArgs eventArgs)
        {
            ServerObjectType objectType = ServerObjectType.None;

            if (sender == null || ObjectExplorer == null)
                return;

            var item = sender as Item;

            if (item == null)
                return;

            // Visual Studio exposes the node type directly; other hosts expose the selected SQL
            // node, whose ObjType is read instead.
            if (IDE == IDE.VisualStudio)
            {
                objectType = ObjectExplorer.SelectedNodeType;
            }
            else
            {
                try
                {
                    var selectedNode = ObjectExplorer.SelectedSQLNode;

                    if (selectedNode == null)
                    {
                        item.Visible = false;
                        return;
                    }

                    objectType = selectedNode.ObjType;
                }
                catch
                {
                    item.Visible = false;
                    return;
                }
            }

            item.Visible = (objectType == ServerObjectType.Database);
        }

        /// <summary>
        /// The Azure block runs only while the stored client id is empty and the connection uses
        /// ActiveDirectoryIntegrated. Its values are saved to the options and then mirrored into
        /// the wrapper properties. Once those properties hold a non-empty client id, later
        /// connections skip the block.
        /// </summary>
        private void OnServerConnected(EFCurrentSession session)
        {
			EFServerConnected?.Invoke(session.Session);

            //Set Azure tenant options
            if (AzureInteractiveClientId == string.Empty
                && session.Session.AuthenticationMethod == SqlAuthenticationMethod.ActiveDirectoryIntegrated)
            {
                SelsaRen.Analyze.AnalyzeAppOptions.Instance.AzureInteractiveClientId =
                    session.Session.AzureInteractive.ClientId;
                SelsaRen.Analyze.AnalyzeAppOptions.Instance.AzureInteractiveRedirectUrl =
                    session.Session.AzureInteractive.RedirectUrl;
                SelsaRen.Analyze.AnalyzeAppOptions.Instance.SaveUpdaterOptions();
                //Initialize provider customized updater Azure tenant options
                AzureInteractiveClientId = session.Session.AzureInteractive.ClientId;
                AzureInteractiveRedirectUrl = session.Session.AzureInteractive.RedirectUrl;
            }
        }

        private void ProductPage(Item item)
        {
            System.Windows.Forms.Help.ShowHelp(null, PRODUCT_PAGE_URL);
        }

        /// <summary>
        /// Quotes one command-line argument under the Windows rules, where backslashes are literal
        /// unless they come before a quote. A run of backslashes before a quote becomes 2n+1
        /// backslashes, which escapes the quote. Backslashes before the closing quote are doubled.
        /// Example: a\"b becomes "a\\\"b", and C:\dir\ becomes "C:\dir\\". Null or empty input
        /// becomes "", an explicit empty argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "\"\"";

            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    // Backslashes are only counted here, because how many to emit depends on
                    // whether a quote follows the run.
                    backslashes++;
                    continue;
                }

                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                builder.Append(c);
            }
            // Trailing backslashes are doubled, so the closing quote added next is not read as
            // escaped.
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        private void RunAnalyzeApplication(Item item)
        {
            // CodeBase is a file URI, so its directory name keeps the "file:" scheme; the next
            // step removes it, taking six characters when the separator is a backslash (the scheme
            // plus one separator) and five otherwise.
            string dirDependencies = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
			
			if(dirDependencies != null)
			{
				if(dirDependencies.IndexOf("file:", StringComparison.Ordinal) >= 0)
				{
					dirDependencies = dirDependencies.Substring(Path.DirectorySeparatorChar == '\\' ? 6 : 5);
				}
				string filename = Path.Combine(dirDependencies,"SelsaRenAnalyze.exe");

            if (!File.Exists(filename))
            {
					// A missing executable produces a warning naming the searched directory, and
					// launch telemetry is not recorded.
					MessageWarrning(string.Format(Resources.FailedPath, dirDependencies));
                return;
            }

				Process.Start(filename);
                Telemetry.Instance.FeatureClick("Addin", "Launch");
            }
        }

        private void SendLogs(Item item)
        {
            LogFilesCollector.PackLogFiles();
        }

        private void SetTheme(Theme theme)
        {
            SelsaRen.Analyze.AnalyzeThemeHelper themeOption;
            // Themes without their own case, including VisualStudio2013Blue, map to the blue theme
            // name passed to ApplyThemes.
            switch (theme)
            {
                case Theme.Office2013:
                    themeOption = new SelsaRen.Analyze.AnalyzeThemeHelper("Office 2013");
                    break;
                case Theme.VisualStudio2013Dark:
                    themeOption = new SelsaRen.Analyze.AnalyzeThemeHelper("Visual Studio 2013 Dark");
                    break;
                case Theme.VisualStudio2013Blue:
                default:
                    themeOption = new SelsaRen.Analyze.AnalyzeThemeHelper("Visual Studio 2013 Blue");
                    break;
            }
            Theming.ApplyThemes(themeOption);
        }

        /// <summary>
        /// The arguments sent to SelsaRenAnalyze.exe are, in order: server, database,
        /// trusted-connection flag, login, password and authentication method. An empty login or
        /// password is sent as an unquoted 0, so every position stays filled. Any exception is
        /// logged and reported with the same warning used for a nameless node.
        /// </summary>
        private void ShowDependencies(Item item)
        {
            try
            {
                // A null selection exits silently; only a selected node without a name produces a
                // warning.
                if (ObjectExplorer.SelectedSQLNode == null)
                    return;

                if (string.IsNullOrEmpty(ObjectExplorer.SelectedSQLNode.Name))
                {
                    MessageWarrning(Resources.ObjectExprolereWarrning);
                    return;
                }

                EFCurrentSession session = ObjectExplorer.SelectedSQLNode.Session;

                string arguments = QuoteArgument(session.Session.ServerName) + " "
                              + QuoteArgument(session.Session.DatabaseName) + " "
                              + session.Session.TrustedConnection + " "
                              + (string.IsNullOrEmpty(session.Session.Login) ? "0" : QuoteArgument(session.Session.Login)) + " "
                              + (string.IsNullOrEmpty(session.Session.Password) ? "0" : QuoteArgument(session.Session.Password)) + " "
                              + session.Session.AuthenticationMethod;

                // The executable is found the same way as in RunAnalyzeApplication: the directory
                // of this assembly's CodeBase, with the "file:" prefix stripped.
                string dirDependencies = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);

				if(dirDependencies != null)
				{
					if(dirDependencies.IndexOf("file:", StringComparison.Ordinal) >= 0)
					{
						dirDependencies = dirDependencies.Substring(Path.DirectorySeparatorChar == '\\' ? 6 : 5);
					}
					string filename = Path.Combine(dirDependencies,"SelsaRenAnalyze.exe");

                if (!File.Exists(filename))
                {
						MessageWarrning(string.Format(Resources.FailedPath, dirDependencies));
                    return;
                }

					Process.Start(filename, arguments);
                }

                Telemetry.Instance.FeatureClick("Addin", "ShowDependencies");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);

                MessageWarrning(Resources.ObjectExprolereWarrning);
            }
        }

        private void SupportCentar(Item item)
        {
            System.Windows.Forms.Help.ShowHelp(null, FORUM_LINK);
        }

        #endregion Event handlers
    }
}
