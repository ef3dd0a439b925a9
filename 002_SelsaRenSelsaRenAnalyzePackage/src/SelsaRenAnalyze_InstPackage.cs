using Microsoft.VisualStudio.Shell;
using System;
using System.Runtime.InteropServices;
using SelsaRen.Common.Extensibility;
using System.Windows;
using SelsaRen.Analyze.Addin;
using Microsoft.Win32;
using System.ComponentModel.Design;
using Microsoft.VisualStudio;
using System.Runtime.InteropServices.ComTypes;

namespace SelsaRen.SelsaRenAnalyze_Package
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the 
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </para>
    /// <para>
    /// The package is a public class so it is exported from the assembly, and it must have a
    /// default, parameterless constructor. It cannot do any initialization in the constructor
    /// as the services provided by Site are usually not ready until the Initialize method is called.
    /// </para>
    /// <para>
    /// To get loaded into memory, after package is registered, one of the following conditions
    /// must be met: 
    /// <list type="number">
    /// <item>
    /// <description>A project is loaded that contains the package's type GUID defined in the project file</description>
    /// </item>
    /// <item>
    /// <description>An automation object of your package is requested through EnvDTE's IVsExtensibility.GetAutomationObject method</description>
    /// </item>
    /// <item>
    /// <description>The user opens a window and chooses to synchronously load the package</description>
    /// </item>
    /// <item>
    /// <description>Minimum UI context requirement is met (see <see cref="ProvideAutoLoadAttribute">ProvideAutoLoadAttribute</see>)</description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    // This attribute tells the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistrationAttribute(UseManagedResourcesOnly = true)]
    
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    
    // This attributes tells the registration utility (regpkg.exe) that this class needs
    // to register some menus.
    [ProvideMenuResource("Menus.ctmenu", 1)]

    [ProvideAutoLoad(VSConstants.UICONTEXT.NoSolution_string)]
    [Guid(GuidList.guidSelsaRenAnalyze_PackagePkgString)]
    public sealed class SelsaRenAnalyze_InstPackage : Microsoft.VisualStudio.Shell.Package, ILocalServiceProvider
    {

        /// <summary>
        /// This is only assigned in Initialize, so QueryClose and OnToolWindowCreated assume
        /// Initialize has already run.
        /// </summary>
        private VsPackageLoader loader;

        public string Host
        {
            // Host, DllType and HostVersion are fixed strings with no setter; HostVersion lists
            // the versions separated by "|".
            get { return "VS"; }
        }

        public string DllType
        {
            get { return "Inst"; }
        }

        public string HostVersion
        {
            get { return "2012|2013|2015|2017"; }
        }

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public SelsaRenAnalyze_InstPackage()
        {
           
        }


        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initializaion code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            // The loader is created here rather than in the constructor, because services provided
            // through the site are only available once the package is sited.
            loader = new VsPackageLoader();
            // The package passes itself as the service provider, so the add-in reaches shell
            // services through GetService on this package.
            loader.InitializeLoader(this, new Analyze.Addin.Addin(), SelsaRen.Common.Extensibility.Enums.IDE.VisualStudio);

            // The loader is initialized before the base package initialization runs.
            base.Initialize();

        }

        protected override int QueryClose(out bool canClose)
        {
            // The loader and the base call each give an answer, and the package may close only
            // if both of them allow it.
            bool loaderCanClose;
            loader.QueryCloseLoader(out loaderCanClose);

            int hr = base.QueryClose(out canClose);
            canClose = canClose && loaderCanClose;
            return hr;
        }
        #endregion

        #region ILocalServiceProvider Members

        public object GetServiceLocal(Type serviceType)
        {
            // This forwards to the Package service lookup, so it only returns services once the
            // package has been sited.
            return this.GetService(serviceType);
        }

        #endregion

        #region Add-in Implementation

        public IServiceProvider GetSystemServiceProvider()
        {
            // The package itself acts as the IServiceProvider handed out as the system provider.
            return this;
        }

        #endregion


        public void OnToolWindowCreated(object window)
        {
            loader.OnToolWindowCreated(window);

        }

    }
}
