namespace W {
    /// <summary>
    /// A very simple license.
    /// </summary>
    internal sealed class KKg : System.ComponentModel.License {
        private string licenseKey;
        /// <summary> identifies a temporary license used for designtime
        /// functionalities </summary>
        private bool designTime;
        /// <summary>
        /// The key may be null.
        /// </summary>
        internal KKg(string key) {
            licenseKey = key;
        }
        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public override void Dispose() {
            // After Dispose, both LicenseKey and ToString return null.
            licenseKey = null;
        }
        /// <summary>
        /// See <see cref="System.ComponentModel.License.LicenseKey"/>.
        /// </summary>
        public override string LicenseKey {
            get {
                return licenseKey;
            }
        }
        /// <summary>
        /// Gets the field <code>designtime</code>.
        /// </summary>
        /// <returns>Returns true if this is a design time license.</returns>
        [System.Runtime.CompilerServices.SpecialName]
        internal bool a() {
            return designTime;
        }
        /// <summary>
        /// Sets the field <code>designtime</code>.
        /// </summary>
        /// <param name="designtime">value to set</param>
        [System.Runtime.CompilerServices.SpecialName]
        internal void a(bool designtime) {
            designTime = designtime;
        }
        /// <summary>
        /// Returns a string representation for this object.
        /// </summary>
        public override string ToString() {
            return licenseKey;
        }
    }
}
