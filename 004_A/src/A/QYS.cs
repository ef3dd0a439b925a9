/*
 * Fits node and edge geometry to the computed cluster borders. L first runs ClusterSizeVisitor
 * over the cluster tree, which sets each inner cluster node to the bounding box of the points on
 * its border edges. It then walks the given edge list and rebuilds each edge's points from the
 * border edges that stand for it.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary> Helper class to calculate the border on demand.</summary>
	internal class QYS
	{
		private GUS co;
		
		private FZE nb;
		
		private GYS bt;
		
		private UBE lh;
		
		/// <summary> simple constructor.</summary>
		public QYS(GUS S, UBE P)
		{
			co = S;
			nb = (FZE) co.T();
			bt = co.R();
			lh = P;
		}
		
		/// <summary> This method does a complete run on the algorithm.</summary>
		public static void  S(GUS S, UBE P)
		{
			QYS helper = new QYS(S, P);
			helper.L();
		}
		
		public virtual void  L()
		{
			S();
			P();
		}
		
		private void  P()
		{
			YBE lit = lh.DS();
			while (lit.O)
			{
				ABE n = lit.PE;
				// Edges that PS reports as absent from nb are passed to OE before their points are
				// written.
				if (!nb.PS(n))
				{
					nb.OE(n);
				}
				MBE iw;
				UBE b = co.FE(n);
				// With no list from FE, the edge's own border path is used; otherwise the paths of
				// the list's JS and HS edges are joined.
				if (b == null)
				{
					iw = S(n);
				}
				else
				{
					iw = S(b.JS());
					iw.D((DES) S(b.HS()));
				}
				
				// The first and last collected points go to GN and WN and are then dropped from
				// the list, so only the inner points reach QN.
				nb.GN(n, (RY)iw.W);
				nb.WN(n, (RY)iw.CE);
				iw.ME(iw.LE);
				iw.ME(iw.TE);
				nb.QN(n, iw);
				
				lit.G();
			}
		}
		
		private MBE S(ABE S)
		{
			MBE returnValue = new MBE();
			
			UBE borderNodes = null;
			ABE abe = co.RE(S);
			if (abe != null)
			{
				borderNodes = co.D(abe);
				for (YBE borderIt = borderNodes.DS(); borderIt.O; borderIt.G())
				{
					ABE n = borderIt.PE;
					if (co.SE(n))
					{
						borderNodes.Remove(n);
					}
				}
			}
			else
				borderNodes = co.D(S);
			// Falls back to a one-element list holding the edge itself.
			if (borderNodes == null)
				borderNodes = new UBE(S);
			YBE it = borderNodes.DS();
			it.BE();
			returnValue.M((object) nb.YN(it.PE));
			for (; it.O; it.G())
			{
				returnValue.D((DES) nb.VN(it.PE));
			}
			it.EE();
			returnValue.I(nb.ON(it.PE));
			return returnValue;
		}
		
		private void  S()
		{
			LOS.S(new ClusterSizeVisitor(this), bt);
		}
		
		/// <summary> Fits the size of each inner cluster node to the points of its border.</summary>
		private class ClusterSizeVisitor : FHS
		{
			private readonly QYS owner;
			
			internal ClusterSizeVisitor(QYS owner)
			{
				this.owner = owner;
			}
			
			public virtual void T(IHS S)
			{
				if (S.K())
				{
					return;
				}
				if (S.F())
				{
					return;
				}
				BOS cctNode = (BOS) S;
				KSE cluster = cctNode.S();
				owner.nb.OE(cluster);
				// Bounds start inverted so the first point sets all four; e.g. points (2,5) and
				// (10,1) give a size of 8 by 4 at (2,1).
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				for (YBE eit = owner.co.T(cluster).DS(); eit.O; eit.G())
				{
					ABE e = eit.PE;
					for (SY pit = owner.nb.FN(e).T(); pit.O; pit.G())
					{
						double x = pit.NE.T;
						double y = pit.NE.R;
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
					}
				}
				owner.nb.TN(cluster, maxX - minX, maxY - minY);
				owner.nb.RN(cluster, minX, minY);
			}
		}
	}
}
