using System;

namespace A
{
	/// <summary> Comparator for sorting the tree nodes along the bus line.</summary>
	public class AVX : System.Collections.IComparer, RN.IN
	{
		public AVX() { }

		/// <summary>
		/// Edges are ordered by their source node's GX value.
		/// </summary>
		public virtual int Compare(System.Object a, System.Object b)
		{
			YF pn1 = ((WG)a).U;
			YF pn2 = ((WG)b).U;
			WAL gr = (WAL)pn1.D;
			// Scaling by 100 keeps differences smaller than one from all mapping to zero.
			return AZX.W(100 * (gr.GX(pn1) - gr.GX(pn2)));
		}
	}
}
