/*
 * Typed layer over the base list class ai for HZ elements, mirroring the node list. Constructors
 * take an array, a single edge, an SI source or a cursor with an optional HF filter. Accessors
 * cast base results to HZ. Copying another SW opens a VR cursor on it through u() and hands that
 * cursor to the cursor constructor.
 */
namespace E {
using System.Collections;
using System.Collections.Generic;
	/// <summary>
	/// A doubly linked list, specialized for
	/// edges.
	/// </summary>
	public partial class SW : ai, IEnumerable<HZ> {
		public SW() { }

		public SW(HZ[] edges) {
			// Edges go to X in array order, so the list keeps the array's sequence.
			for (int index = 0; index < edges.Length; index++) X(edges[index]);
		}

		public SW(SH cursor) : base(cursor) { }

		public SW(SH cursor, HF filter) : base(cursor, filter) { }

		public SW(SI source) : base(source) { }

		public SW(HZ edge) {
			X(edge);
		}

		public SW(SW list) : this(list.u()) { }
		public virtual SH u() { return new VR(this); }

		public virtual HZ h() { return (HZ)P; }

		public virtual HZ B() { return (HZ)R; }

		public virtual HZ f() { return (HZ)base.u(); }

		/// <summary>
		/// The array passed to M is sized by i, and M's result is cast to HZ[].
		/// </summary>
		public virtual HZ[] w() { return (HZ[])M(new HZ[i]); }
		public IEnumerator<HZ> GetEnumerator() { return new Sj.Vc<HZ>(g()); }
		internal sealed class VR : ai.XT, SH {
			public HZ Edge { get { return (HZ)G; } }

			public void gW() {
				J();
				if (!m) y();
			}

			public void gy() {
				R();
				if (!m) X();
			}

			internal VR(SW list) : base(list) {
			}
		}
	}
}
