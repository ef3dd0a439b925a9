/*
 * Writes group bounds and edge routes into the context's graph. P builds an instance and calls Y.
 * Y first sets the position and spans of each hierarchy group not skipped by ix or iw from the
 * points of its TO edges. It then assembles a point sequence for every edge in cfd from that
 * edge's segments and stores it on the edge. Bounds therefore come from the point lists as they
 * stand before AssignEdgePaths runs.
 */
namespace l
{
    using zaldaNia.jalsaTro.Algorithms;
    
    internal sealed partial class nOj
    {
        private niC context;
		private pn graph;
		private niH hierarchy;

		public nOj(niC context, De edges)
		{
			this.context = context;
			graph = (pn) this.context.d();
            hierarchy = this.context.e();
			cfd = edges;
		}
		
		public static void P(niC context, De edges)
		{
            nOj instance = new nOj(context, edges);
            instance.Y();
		}

		public void Y()
		{
			UpdateGroupBounds();
            AssignEdgePaths();
		}

		private void AssignEdgePaths()
		{
			Di cursor = cfd.u();
			while (cursor.r)
			{
				De pair = null;
				Dp edge = cursor.T;
				if (!graph.np(edge))
				{
					graph.nf(edge);
				}
				nH path = null;
				// When HG returns a pair, the route is the path of pair.P() joined with the path
				// of pair.m() through path.f; otherwise the edge's own segments are used.
				if ((pair = context.HG(edge)) != null)
				{
					path = CollectPath(pair.P());
					path.f(CollectPath(pair.m()));
				}
				else
				{
					path = CollectPath(edge);
				}
				// path.I goes to graph.o and path.o goes to graph.Y; path.E and path.w are passed
				// to path.m before the path is stored with graph.y.
				graph.o(edge, path.I);
				graph.Y(edge, path.o);
				path.m(path.E);
				path.m(path.w);
				graph.y(edge, path);
				cursor.e();
			}
		}

		private nH CollectPath(Dp edge)
		{
			nH path = new nH();
			De segments = null;
			Dp original;
			// When TM maps the edge to another edge, that edge's segments are used without those
			// for which OJ holds. An edge with no segment list stands as its own single segment.
			if ((original = context.TM(edge)) != null)
			{
				segments = context.F(original);
				Di cursor = segments.u();
				while (cursor.r)
				{
					Dp segment = cursor.T;
					if (context.OJ(segment))
					{
						segments.Remove(segment);
					}
					cursor.e();
				}
			}
			else
			{
				segments = context.F(edge);
			}
			if (segments == null)
			{
				segments = new De(edge);
			}
			// The sequence begins with graph.nr of the cursor's element after Q() and takes
			// graph.S of every segment. It ends with graph.nb of the element reached after T() on
			// the cursor cast to ng.
			Di parts = segments.u();
			parts.Q();
			path.Add(graph.nr(parts.T));
			while (parts.r)
			{
				Dp part = parts.T;
				path.f(graph.S(part));
				parts.e();
			}
			((ng)parts).T();
			path.U(graph.nb(parts.T));
			return path;
		}

		private void UpdateGroupBounds()
		{
			nie.k(new nOj.BoundsUpdater(this), hierarchy);
		}
		
		sealed class BoundsUpdater : nii
		{
		    private readonly nOj owner;
		
		    public void QR(niO treeNode)
		    {
		        if (treeNode.ix() || treeNode.iw())
		        {
		        	return;
		        }
				niM groupTreeNode = (niM) treeNode;
				DH group = groupTreeNode.a();
				owner.graph.nf(group);
				// Example: points (2,5) and (8,1) give graph.R the corner (2,1) and give graph.o
				// the spans 6 and 4.
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				Di edges = owner.context.TO(group).u();
				while (edges.r)
				{
					Dp edge = edges.T;
					Df points = owner.graph.W(edge).G();
					while (points.r)
					{
						double x = points.q.a_;
						double y = points.q.b_;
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
						points.e();
					}
					edges.e();
				}
				owner.graph.o(group, maxX - minX, maxY - minY);
				owner.graph.R(group, minX, minY);
		    }
		
		    internal BoundsUpdater(nOj owner)
		    {
		        this.owner = owner;
		    }
		}
	}
}
