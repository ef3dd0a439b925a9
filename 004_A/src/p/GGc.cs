/*
 * Orthogonalizes the graph of a GfR representation. Angles are measured for each edge, the edges
 * at certain nodes are fixed, and every edge gets the same length before a GkP orthogonalizer
 * computes directions. The four rotations of the result are then compared against the measured
 * angles, and the closest one is applied. b0 must be called before iN, since iN reads both bvd and
 * B. The temporary maps are released on the graph before iN returns, and the orthogonalizer's b1
 * result is kept in bve.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	internal sealed partial class GGc : GVZ
	{
		private static bool X;
		protected Graph bvd;
		protected GfR B;
		protected Gt N;
		private int bve;
		private int s = 10;
		private int bvf = 5;
		private int y = 2;

		public GGc()
		{
			// This default filter rejects nothing, so R compares every edge until b(WV) replaces
			// it.
			N = new jPR();
		}

		public void b0(GfR value)
		{
			this.B = value;
			this.bvd = value.p();
		}

		public int b1() => bve;

		public void b(WV value)
		{
			this.N = value;
		}

		public int b()
		{
			return s;
		}

		public void b(int value)
		{
			s = value;
		}

		public int a()
		{
			return bvf;
		}

		public void a(int value)
		{
			bvf = value;
		}

		public int c()
		{
			return y;
		}

		public void c(int value)
		{
			y = value;
		}

		public void iN()
		{
			var graph = (WO) this.bvd;
			var nodeMap = this.bvd.Uk();
			var edgeAngles = this.bvd.UV();
			this.E(graph, edgeAngles, N, nodeMap);
			var fixedEdges = this.bvd.UV();
			x(fixedEdges);
			// Example: with the defaults bvf 5 and y 2, each edge length is 2 * (5 + 2) = 14.
			var length = 2 * (bvf + y);
			var edgeLengths = graph.UV();
			var edges = graph.Ue();
			while (((GA) edges).e)
			{
			    edgeLengths.J(edges.e, length);
			    edges.V();
			}
			var orthogonalizer = new GkP();
			orthogonalizer.b0(this.B);
			orthogonalizer.a(nodeMap);
			orthogonalizer.b(fixedEdges);
			orthogonalizer.a((Gt) edgeLengths);
			orthogonalizer.a(X);
			var directions = bvd.UV();
			orthogonalizer.a(directions);
			orthogonalizer.iN();
			// R reads the directions the orthogonalizer just wrote, so it must follow
			// orthogonalizer.iN and come before those maps are released.
			R(directions, edgeAngles);
			this.B.TT();
			bvd.UY(directions);
			bvd.UY(edgeAngles);
			bvd.Uj(nodeMap);
			bvd.UY(fixedEdges);
			this.bve = orthogonalizer.b1();
			graph.UY(edgeLengths);
		}

		/// <summary>
		/// For each node where B.YY holds, marks the twin (B.Ym) of each of its edges as fixed,
		/// except edges whose s end satisfies G.
		/// </summary>
		private void x(WV fixedEdges)
		{
			var nodes = bvd.Ug();
			while (nodes.e)
			{
			    var node = nodes.h;
			    if (B.YY(node))
			    {
			        var edges = node.wk();
			        while (((GA) edges).e)
			        {
			            var edge = edges.e;
			            if (G(edge.s))
			            {
			                edges.V();
			                continue;
			            }
			            fixedEdges.Y(B.Ym(edge), true);
			            edges.V();
			        }
			    }
			    nodes.V();
			}
		}

		/// <summary>
		/// Tries the four orientations Gkf.x(0) to Gkf.x(3), each anchored at the first edge. For
		/// every edge that N does not exclude, it sums the gap between the edge's direction times
		/// pi/2 and its measured angle. The wrap keeps each term at most pi, so a raw gap of 3pi/2
		/// counts as pi/2. The strict comparison keeps the earliest of equally good orientations,
		/// which is reapplied before B.Tn.
		/// </summary>
		private void R(WV directions, WV angles)
		{
			Gkf best = null;
			var minDeviation = double.MaxValue;
			var firstEdge = bvd.Ue().e;
			for (var i = 0; i < 4; i++)
			{
			    var orientation = Gkf.x(i);
			    B.A(directions, firstEdge, orientation);
			    var deviation = 0.0;
			    var edges = bvd.Ue();
			    while (((GA) edges).e)
			    {
			        var edge = edges.e;
			        if (N.z(edge) || N.z(B.Ym(edge)))
			        {
			            edges.V();
			        }
			        else
			        {
			            var direction = B.G(edge).Yp(2).G();
			            var expected = direction * 3.1415926535897931 / 2.0;
			            var angle = angles.T(edge);
			            // Angles for which Gfy.t holds are left out of the sum.
			            if (!Gfy.t(angle, '\u0361', '\u033C'))
			            {
			                var difference = GWj.s(expected, - angle);
			                if (difference > 3.1415926535897931)
			                {
			                    difference = 6.2831853071795862 - difference;
			                }
			                deviation += difference;
			            }
			            edges.V();
			        }
			    }
			    if (deviation < minDeviation)
			    {
			        minDeviation = deviation;
			        best = orientation;
			    }
			}
			B.A(directions, firstEdge, best);
			B.Tn();
		}

		private bool G(Wc node)
		{
			return B.Yr(node) || B.YY(node);
		}
		static GGc()
		{
		}

		private sealed class jPR : uW
		{
			public override bool z(object item)
			{
			    return false;
			}
		}
	}

}
