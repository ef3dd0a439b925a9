/*
 * License object carrying the key string found by Fgs, plus a design-time flag set through
 * a(bool).
 */
using System.ComponentModel;

namespace l
{
    internal sealed class Fgz : License
    {
        private string licenseKey;
        /// <summary>
        /// Fgs sets this from whether the context is in design-time mode; a() reads it back.
        /// </summary>
        private bool designTime;

        internal Fgz(string key)
        {
            licenseKey = key;
        }

        #region License implementation

        public override void Dispose()
        {
            // After Dispose, LicenseKey and ToString both return null.
            licenseKey = null;
        }

        public override string LicenseKey
        {
            get
            {
                return licenseKey;
            }
        }

        #endregion

        [System.Runtime.CompilerServices.SpecialName]
        internal bool a()
        {
            return designTime;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal void a(bool value)
        {
            designTime = value;
        }

		public override string ToString() 
		{
			return licenseKey;
		}
	}
}
