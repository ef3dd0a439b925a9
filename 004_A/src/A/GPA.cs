/*
 * Writes geometry into the JCR behind an EYA in two passes. First, every node in layout.W() that
 * fails both M() and I() gets a box spanning the points of its layout.U(node) edges. Then each
 * edge in edges gets a point list built from the segments recorded for it or for its split parts.
 * Values read from that list go to graph.BS and graph.ES, and the list itself goes to graph.CS.
 */
using zaldaNia.jalsaTro.Layout;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
	internal class GPA
	{
		private EYA layout;
		private JCR graph;
		private EPA tree;
		private YXR edges;
		public GPA(EYA layout, YXR edges)
		{
			this.layout = layout;
			graph = (JCR) layout.U();
			tree = layout.W();
			this.edges = edges;
		}
		public static void R(EYA layout, YXR edges)
		{
			GPA router = new GPA(layout, edges);
			router.S();
		}
		public virtual void S()
		{
			UpdateClusterBounds();
			ApplyPaths();
		}
		private void ApplyPaths()
		{
			PXR cursor = edges.ZA();
			while (cursor.Q)
			{
				FXR path;
				OXR edge = cursor.UR;
				if (!graph.WA(edge))
				{
					graph.ER(edge);
				}
				// When layout.JR returns parts, the point list of parts.QA() is followed by that
				// of parts.YA(), so the edge receives one combined list.
				YXR parts = layout.JR(edge);
				if (parts == null)
				{
					path = CreatePath(edge);
				}
				else
				{
					path = CreatePath(parts.QA());
					path.G((DRA)CreatePath(parts.YA()));
				}
				graph.BS(edge, (IP) path.H);
				graph.ES(edge, (IP) path.LR);
				path.DR(path.WR);
				path.DR(path.MR);
				graph.CS(edge, path);
				cursor.P();
			}
		}
		private FXR CreatePath(OXR edge)
		{
			FXR points = new FXR();
			YXR segments = null;
			OXR original = layout.IR(edge);
			if (original != null)
			{
				segments = layout.G(original);
				PXR cursor = segments.ZA();
				while (cursor.Q)
				{
					OXR segment = cursor.UR;
					// Segments for which layout.AR holds are dropped from the list before any
					// points are read from it.
					if (layout.AR(segment))
					{
						segments.Remove(segment);
					}
					cursor.P();
				}
			}
			else
			{
				segments = layout.G(edge);
			}
			// With no recorded segments, the edge itself is the only segment, so its list is YS,
			// JS and PS of that one edge.
			if (segments == null)
			{
				segments = new YXR(edge);
			}
			PXR segmentCursor = segments.ZA();
			segmentCursor.XR();
			points.K(graph.YS(segmentCursor.UR));
			while (segmentCursor.Q)
			{
				OXR segment = segmentCursor.UR;
				points.G((DRA)graph.JS(segment));
				segmentCursor.P();
			}
			segmentCursor.RR();
			points.J(graph.PS(segmentCursor.UR));
			return points;
		}
		private void UpdateClusterBounds()
		{
			WBA.R((JQA) new GPA.BoundsVisitor(this),(EQA) tree);
		}
		private class BoundsVisitor : JQA
		{
			private readonly GPA owner;
			internal BoundsVisitor(GPA owner):base()
			{
				this.owner = owner;
			}
			public virtual void U(KQA treeNode)
			{
				if (treeNode.M())
				{
					return;
				}
				if (treeNode.I())
				{
					return;
				}
				XBA clusterNode = (XBA) treeNode;
				VAR node = clusterNode.R();
				owner.graph.ER(node);
				double x;
				double y;
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				PXR cursor = owner.layout.U(node).ZA();
				while (cursor.Q)
				{
					OXR edge = cursor.UR;
					AP points = owner.graph.VS(edge).U();
					while (points.Q)
					{
						x = points.SR.U;
						y = points.SR.W;
						if (x < minX)
						{
							minX = x;
						}
						if (x > maxX)
						{
							maxX = x;
						}
						if (y < minY)
						{
							minY = y;
						}
						if (y > maxY)
						{
							maxY = y;
						}
						points.P();
					}
					cursor.P();
				}
				// Example: points (2,5), (7,1) and (4,9) give minX 2, maxX 7, minY 1 and maxY 9,
				// so WS receives 5 by 8 and MS receives 2, 1.
				owner.graph.WS(node, maxX - minX, maxY - minY);
				owner.graph.MS(node, minX, minY);
			}
		}
	}
}
