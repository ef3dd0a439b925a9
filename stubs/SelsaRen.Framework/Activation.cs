// Stands in for the maker's licence service and its dialogs. The maker's licence store is not
// here, so no licence is ever found: no key, no format, nothing that passes.
using System;
using System.Windows.Forms;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI.Forms;

namespace SelsaRen.Activation
{
    public enum SelsaRenProductId { Analyze }

    public enum LicenseState { NotActivated }

    public class ActivationManager
    {
        private static readonly ActivationManager s_instance = new ActivationManager();

        public static ActivationManager Instance() => s_instance;

        public LicenseState State => LicenseState.NotActivated;
        public bool LicenseIsValid => false;
        public int NumberOfLicenses => 0;
    }

    public static class ActivationUI
    {
        public static void ShowActivation(IWin32Window owner, ActivationManager manager, bool silent)
        {
            MetroMessage.Info(owner, $"Activation: {ProductInfo.Instance.ProductId} is not activated ({manager.State}); no licence was found.");
        }

        public static void ShowAbout(IWin32Window owner, ActivationManager manager, int numberOfLicenses)
        {
            MetroMessage.Info(owner, $"About: {ProductInfo.Instance.ProductId} {ProductInfo.Instance.Version}, licence {manager.State}, licences {numberOfLicenses}");
        }
    }
}
