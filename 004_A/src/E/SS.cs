/*
 * Typed layer over the base list class ai for SN elements. Constructors fill the list from a
 * cursor (optionally with an HF filter), an SI source, an array or a single node. Accessors cast
 * the base results to SN. Copying another SS opens a Gh cursor on it through D() and hands that
 * cursor to the cursor constructor.
 */
namespace E {
using System.Collections;
using System.Collections.Generic;
	/// <summary>
	/// A doubly linked list, specialized for
	/// nodes. This type is not threadsafe!
	/// </summary>
	public partial class SS : ai, IEnumerable<SN> {
		public SS() { }

		public SS(So cursor) : base(cursor) { }

		public SS(So cursor, HF filter) : base(cursor, filter) { }

		public SS(SI source) : base(source) { }

		public SS(SN[] nodes) {
			// Each element goes to X in array order, after the implicit parameterless base
			// constructor has run.
			for (int index = 0; index < nodes.Length; index++) X(nodes[index]);
		}

		public SS(SN node) {
			X(node);
		}

		public SS(SS list) : this(list.D()) { }
		public virtual So D() { return new Gh(this); }

		public virtual SN B() { return (SN)P; }

		public virtual SN h() { return (SN)R; }

		public virtual SN L() { return (SN)base.u(); }

		/// <summary>
		/// The array passed to M is sized by i, and M's result is cast back to SN[].
		/// </summary>
		public virtual SN[] u() { return (SN[])M(new SN[i]); }
		public IEnumerator<SN> GetEnumerator() { return new Sj.Vc<SN>(g()); }
		internal sealed class Gh : ai.XT, So {
			public SN Node { get { return (SN)G; } }

			public void gW() {
				J();
				if (!m) y();
			}

			public void gy() {
				R();
				if (!m) X();
			}
			internal Gh(SS list) : base(list) {
				X = list;
			}
		}
	}
}
