/*
 * Holds compaction settings for a GfR representation and provides printing helpers for edges,
 * nodes and faces. ad stores the representation and its graph, while ae, af and the a overloads
 * store the other values. b and a(int) read and write G, which is 3 by default.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	internal sealed partial class GGl : GGV
	{
		private GfR bvy;
		private WO x;
		internal Gdb bvz;
		private short bwa;
		public int O;
		private bool bwb;
		private Gfy C;
		private int G = 3;

		public GGl()
		{
		}

		public void ad(GfR value)
		{
			this.bvy = value;
			this.x = (WO) this.bvy.p();
		}

		public void ae(int value)
		{
			this.O = value;
		}

		public void af(Gfy value)
		{
			this.C = value;
		}

		public void a(short value)
		{
			this.bwa = value;
		}

		public int b() => G;

		public void a(int value) => G = value;

		public bool a() => bwb;

		public void a(bool value) => bwb = value;

		internal GZ o(GZ edge) => this.bvz.x(edge);

		internal void iH(GZ edge, string prefix)
		{
			Wd.E(yu.R<object, object>(prefix, ' ', '\u03D6', 998));
			this.A(edge);
		}

		internal void A(GZ edge)
		{
			// Prints the edge with its Yb, YJ and YN values from the representation, in that
			// order.
			Wd.B(Gsy.jTf.Y(new object[] { edge, " angle=", this.bvy.Yb(edge), " shape=", this.bvy.YJ(edge), " minDist=", this.bvy.YN(edge) }, 827, 840));
		}

		internal void iH(Wc node, string prefix)
		{
			Wd.E(yu.R<object, object>(prefix, ' ', '\u037F', 847));
			this.a(node);
		}

		/// <summary>
		/// Prints a header with the size from face.k().O, then each edge of the face through A,
		/// then a closing marker.
		/// </summary>
		internal void a(Gki face)
		{
			Wd.B(yu.R<object, object>(">>>face size=", face.k().O, '\u0096', 166));
			var edges = face.k();
			while (((GA) edges).e)
			{
			    A(edges.e);
			    edges.V();
			}
			Wd.B("<<<face");
		}
	}

}
