/*
 * Carries a license key string plus a design-mode flag. After Dispose clears the key, LicenseKey
 * and ToString return null.
 */
using System.ComponentModel;

namespace p
{
	internal sealed class GGh : License
	{
		private string licenseKey;
		private bool designmode;

		internal GGh(string key)
		{
			licenseKey = key;
		}

		public override void Dispose()
		{
			licenseKey = null;
		}

		public override string LicenseKey
		{
			get { return licenseKey; }
		}

		internal bool DesignMode
		{
			get { return designmode; }
			set { designmode = value; }
		}

		public override string ToString()
		{
			return licenseKey;
		}
	}
}
