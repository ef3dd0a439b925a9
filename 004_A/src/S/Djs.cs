using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// <summary>
	/// Stores arbitrary, boolean and numeric values as node data.
	/// </summary>
    internal sealed class Djs : DRC
    {
        private Ks values;
        /// <summary>
        /// Set a node to the given value.
        /// </summary>
        public void ek(DRG n, object v) {
			values.N(n, v);
		}

        /// <summary>
        /// Gets the node value for this node mapping. 
        /// </summary>
        public object u(object key) {
			return values.Ox(key);
		}

        /// <summary>
        /// Set a node to the given value.
        /// </summary>
        public void eq(DRG n, bool v) {
			values.N(n, (object)v);
		}

        /// <summary>
        /// Gets the node value for this node mapping. 
        /// </summary>
        public bool q(object key) {
			object v = values.Ox(key);
			// A node with no stored value reads as false, 0.0 or 0 from the typed getters.
			if (v == null) {
				return false;
			}
			return eC.D((bool?)v);
		}

        /// <summary>
        /// Set a node to the given value.
        /// </summary>
        public void ez(DRG n, double v) {
			values.N(n, (object)v);
		}

        /// <summary>
        /// Gets the node value for this node mapping. 
        /// </summary>
        public double k(object key) {
			object v = values.Ox(key);
			if (v == null) {
				return 0d;
			}
			return eC.K((double?)v);
		}

        /// <summary>
        /// Set a node to the given value.
        /// </summary>
        public void dp(DRG n, int v) {
			values.N(n, (object)v);
		}

        /// <summary>
        /// Gets the node value for this node mapping. 
        /// </summary>
        public int m(object key) {
			object v = values.Ox(key);
			if (v == null) {
				return 0;
			}
			return eC.X((int?)v);
		}

        /// <summary>
        /// Y clears all stored values.
        /// </summary>
        public void Y() {
			values.OT();
		}

        public Djs() {
			values = new Ks();
		}
    }
}
