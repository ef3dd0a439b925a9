// Stands in for the maker's UI framework: icons, themes and message boxes. Messages go to the
// host's console instead of dialogs.
using System;
using System.Windows.Forms;

namespace SelsaRen.Common.UI.Classes
{
    public class IconSource
    {
        private readonly string m_name;

        public IconSource(string name)
        {
            m_name = name;
        }

        public string Menu() => m_name + ".menu";
        public string RibbonSmall() => m_name + ".ribbon-small";
        public string Small(BackColorType backColor) => m_name + ".small." + backColor;
    }
}

namespace SelsaRen.Common.UI
{
    using SelsaRen.Common.UI.Classes;

    public enum BackColorType { Transparent }

    public static class Icons
    {
        public static readonly IconSource Run = new IconSource("Run");
        public static readonly IconSource HelpOnline = new IconSource("HelpOnline");
        public static readonly IconSource SendFeedback = new IconSource("SendFeedback");
        public static readonly IconSource Subscribe = new IconSource("Subscribe");
        public static readonly IconSource ProductSite = new IconSource("ProductSite");
        public static readonly IconSource None = new IconSource("None");
        public static readonly IconSource ContactSupport = new IconSource("ContactSupport");
        public static readonly IconSource Activate = new IconSource("Activate");
        public static readonly IconSource UpToDate = new IconSource("UpToDate");
        public static readonly IconSource ApexProgramUpdater = new IconSource("ApexProgramUpdater");
        public static readonly IconSource Dependencies = new IconSource("Dependencies");
    }

    public static class Theming
    {
        public static void ApplyThemes(SelsaRen.Analyze.AnalyzeThemeHelper helper)
        {
            Console.WriteLine("Theme applied: " + helper.ThemeName);
        }
    }
}

namespace SelsaRen.Common.UI.Forms
{
    public static class MetroMessage
    {
        public static void Info(IWin32Window owner, string text) => Console.WriteLine("Info: " + text);

        public static void Warning(IWin32Window owner, string text, MessageBoxButtons buttons) => Console.WriteLine("Warning: " + text);

        public static void Exception(IWin32Window owner, Exception exception) => Console.WriteLine("Error: " + exception.Message);
    }
}
