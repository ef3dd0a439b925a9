/*
 * Builds dependencies between a vertical and a horizontal segment set and resolves conflicts
 * between pairs drawn from them. The constructor looks up each segment's first two nodes in the
 * other set and hands both results to G. h builds a dependency graph with one node per segment,
 * runs t on both sets and then calls V. k and existSeparationToResolveDependency decide which
 * separations between a vertical and a horizontal segment remain open, and apply one when it is
 * the only option.
 */
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed partial class YNU
	{
		protected Yps nodesSorter;

		protected YNi verticalNodeSegments;

		protected YNi horizontalNodeSegments;

		protected Graph _dependency_graph;

		protected fA _node_map;

		public YNU(YNi vNodeSegments, YNi hNodeSegments)
		{
			verticalNodeSegments = vNodeSegments;
			horizontalNodeSegments = hNodeSegments;
			initCK();
		}

		public void a(Yps sorter)
		{
			nodesSorter = sorter;
		}

		/// <summary>
		/// Vertical segments get graph nodes before horizontal ones, and _node_map links each node
		/// back to its segment for getNodeSegment. Both sets run t before V is called.
		/// </summary>
		public void h()
		{
			_dependency_graph = new Graph();
			_node_map = _dependency_graph.xV();
			addNodeSegments(verticalNodeSegments);
			addNodeSegments(horizontalNodeSegments);
			fO.a(this, 3, "-->> All Pair longest path");
			verticalNodeSegments.t();
			horizontalNodeSegments.t();
			fO.a(this, 3, "-->> Init Dependency Graph");
			V();
			fO.a(this, 5, e());
		}

		protected YNt getNodeSegment(fU vnode)
		{
			return (YNt)_node_map.S(vnode);
		}

		/// <summary>
		/// True when any of the four checks finds a dependency between the two segments, in either
		/// set and in either order.
		/// </summary>
		protected bool checkOppositeDependency(YNt vSeg, YNt hSeg)
		{
			return verticalNodeSegments.gU(vSeg, hSeg.i())
				|| verticalNodeSegments.gU(hSeg.d(), vSeg)
				|| horizontalNodeSegments.gU(hSeg, vSeg.i())
				|| horizontalNodeSegments.gU(vSeg.d(), hSeg);
		}

		/// <summary>
		/// Each of the four candidate orderings is offered only when gU does not already hold for
		/// the opposite pair in the same set, so the result holds zero to four separations.
		/// </summary>
		public vk k(YNt vSeg, YNt hSeg)
		{
			vv result = new vv(4);
			if (!verticalNodeSegments.gU(hSeg.i(), vSeg))
			{
				result.Add(new YNB(vSeg, hSeg.i(), verticalNodeSegments));
			}
			if (!verticalNodeSegments.gU(vSeg, hSeg.d()))
			{
				result.Add(new YNB(hSeg.d(), vSeg, verticalNodeSegments));
			}
			if (!horizontalNodeSegments.gU(vSeg.i(), hSeg))
			{
				result.Add(new YNB(hSeg, vSeg.i(), horizontalNodeSegments));
			}
			if (!horizontalNodeSegments.gU(hSeg, vSeg.d()))
			{
				result.Add(new YNB(vSeg.d(), hSeg, horizontalNodeSegments));
			}
			return result;
		}

		/// <summary>
		/// A single remaining separation is applied at once and true is returned. None writes an
		/// error message, and two or more return false with nothing applied.
		/// </summary>
		protected bool existSeparationToResolveDependency(YNt n1, YNt n2)
		{
			vk infoList = k(n1, n2);
			switch (infoList.X)
			{
				case 1:
					YNB info = (YNB)infoList.H(0);
					info.h();
					return true;
				case 0:
					System.IO.TextWriter writer = Yts.a(879, '\u0300');
					writer.WriteLine(OJ.m(new object[] { "ERROR: No Possibilities to separate Segments: ", n1, " ", n2 }, 354, 346));
					break;
			}
			return false;
		}

		private void addNodeSegments(YNi segments)
		{
			vY segments_it = segments.E();
			while (segments_it.T)
			{
				YNt seg = (YNt)segments_it.J();
				fU node = _dependency_graph.i();
				seg.a(node);
				_node_map.U(node, seg);
			}
		}

		public string e()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Dependencies: ");
			YB ec = c().f();
			while (ec.X)
			{
				YNt[] nodeSegments = (YNt[])ec.h;
				sb.Append("" + nodeSegments[0] + " -> " + nodeSegments[1] + "\n");
				ec.v();
			}
			return sb.ToString();
		}

		private void initCK()
		{
			traverseSegmentsForCK(verticalNodeSegments, horizontalNodeSegments);
			traverseSegmentsForCK(horizontalNodeSegments, verticalNodeSegments);
		}

		/// <summary>
		/// Reads the first two entries of each segment's m() list, so every segment needs at least
		/// two.
		/// </summary>
		private void traverseSegmentsForCK(YNi segments, YNi otherSegments)
		{
			vY segments_it = segments.E();
			while (segments_it.T)
			{
				YNt seg = (YNt)segments_it.J();
				YB inNodeIt = seg.m().f();
				fU inNode1 = (fU)inNodeIt.h;
				inNodeIt.e();
				fU inNode2 = (fU)inNodeIt.h;
				seg.G(otherSegments.yx(inNode1), otherSegments.yx(inNode2));
			}
		}
	}
}
