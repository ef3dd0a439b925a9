/*
 * Turns two kinds of data into integer input before the base MV step runs. Insets stored under
 * ADR.u become values set through Y.H and Y.Y on each edge and on Y.JC(edge). Cluster bounds from
 * yF.t become two ADc constraints per cluster between corner nodes found among its edges, which
 * are grouped by the cluster stored under ADR.Q. Each part is skipped when its data is missing,
 * and edges for which Y.L is true are ignored.
 */
namespace O
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class ADD : tE
	{
		public override void MV()
		{
			Dx insets = bdq.DV(O.ADR.u);
			if (insets != null)
			{
				DF edges = bdq.pp();
				while (edges.S)
				{
					DA edge = edges.g;
					if (!Y.L(edge))
					{
						yh edgeInsets = AR.C(insets.p(edge));
						ADy direction = Y.pc(edge);
						if (edgeInsets != null)
						{
							double sideInset = 0d;
							double frontInset = 0d;
							// The direction checks exclude each other: ^ and > set only the side
							// inset (v or H), _ and < set only the front inset (E or u), and +
							// matches none, so both stay 0.
							if (direction.P(ADy.H))
							{
								sideInset = edgeInsets.v;
							}
							if (direction.P(ADy.bic))
							{
								sideInset = edgeInsets.H;
							}
							if (direction.P(ADy.u))
							{
								frontInset = edgeInsets.E;
							}
							if (direction.P(ADy.E))
							{
								frontInset = edgeInsets.u;
							}
							// Each value is divided by v, passed through ZE.H and cast to int, and
							// the same pair is written to the edge and to Y.JC(edge).
							frontInset = ZE.H(frontInset / v, '\u001A', 20);
							sideInset = ZE.H(sideInset / v, 'Ƞ', 558);
							Y.H(edge, (int)frontInset);
							Y.H(Y.JC(edge), (int)frontInset);
							Y.Y(edge, (int)sideInset);
							Y.Y(Y.JC(edge), (int)sideInset);
						}
					}
					edges.R();
				}
			}
			Dx clusterBounds = bdq.DV(yF.t);
			Dx borderInfo = bdq.DV(O.ADR.Q);
			if (clusterBounds != null && borderInfo != null)
			{
				DG clusters = new DG();
				Ds edgesByCluster = bdq.pk();
				DF allEdges = bdq.pp();
				while (allEdges.S)
				{
					DA edge = allEdges.g;
					ag cluster = (ag)borderInfo.p(edge);
					if (!Y.L(edge) && cluster != null)
					{
						// Clusters are listed in the order their first edge is met, and
						// constraints are added in that order.
						Dj clusterEdges = (Dj)edgesByCluster.p(cluster);
						if (clusterEdges == null)
						{
							clusterEdges = new Dj(edge);
							edgesByCluster.u(cluster, clusterEdges);
							clusters.Add(cluster);
						}
						else
						{
							clusterEdges.Add(edge);
						}
					}
					allEdges.R();
				}
				Do clusterCursor = clusters.r();
				while (clusterCursor.S)
				{
					ag cluster = clusterCursor.C;
					Dj clusterEdges = (Dj)edgesByCluster.p(cluster);
					At bounds = (At)clusterBounds.p(cluster);
					if (bounds != null)
					{
						int width = (int)ZE.H(bounds.F / v, 'Ϗ', 961);
						int height = (int)ZE.H(bounds.n / v, 'Ȥ', 554);
						// Both constraints run from RightDown to LeftUp with weight 1: the width
						// with the > direction, the height with _.
						Corners corners = this.FindCorners(clusterEdges);
						Y.a(new ADc(corners.RightDown, corners.LeftUp, width, 1, ADy.bic));
						Y.a(new ADc(corners.RightDown, corners.LeftUp, height, 1, ADy.u));
					}
					clusterCursor.R();
				}
				bdq.Gw(edgesByCluster);
			}
			base.MV();
		}
		/// <summary>
		/// For each edge's source node, builds a pattern string with AAs.D from its outgoing edges'
		/// directions and checks it against two-symbol patterns, e.g. "&gt;_" and "_&gt;" for
		/// RightDown, "&lt;^" and "^&lt;" for LeftUp. A later match overwrites an earlier one, and
		/// a corner that nothing matches stays null.
		/// </summary>
		private Corners FindCorners(Dj edges)
		{
			Corners corners = new Corners(this);
			DF cursor = edges.j();
			while (cursor.S)
			{
				DA edge = cursor.g;
				ag node = edge.M;
				string pattern = string.Empty;
				DF outEdges = node.Db();
				while (outEdges.S)
				{
					DA outEdge = outEdges.g;
					ADy direction = Y.pc(outEdge);
					pattern = AAs.D<object, object>(pattern, direction, 225, 'Ô');
					outEdges.R();
				}
				if (Ek.n<string, string>(pattern, ">_", '&', 46) || Ek.n<string, string>(pattern, "_>", 'ñ', 249))
				{
					corners.RightDown = node;
				}
				else if (pattern.Equals("<_") || Ek.n<string, string>(pattern, "_<", 'ϫ', 995))
				{
					corners.LeftDown = node;
				}
				else if (Ek.n<string, string>(pattern, ">^", '\u030B', 771) || pattern.Equals("^>"))
				{
					corners.RightUp = node;
				}
				else if (Ek.n<string, string>(pattern, "<^", 'ϓ', 987) || Ek.n<string, string>(pattern, "^<", 'ż', 372))
				{
					corners.LeftUp = node;
				}
				cursor.R();
			}
			return corners;
		}

		internal sealed class Corners
		{
			internal ag RightDown;
			internal ag LeftDown;
			internal ag RightUp;
			internal ag LeftUp;
			private readonly ADD owner;

			internal Corners(ADD owner)
			{
				this.owner = owner;
			}
		}
		public ADD()
		{
		}
	}
}
