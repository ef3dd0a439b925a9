/*
 * Reads the insets and border maps that ClusterNodeSplitter registers and passes their values on
 * through r before running the base stage. For each node not excluded by r.Y, the inset on the
 * side given by r.G(node) is divided by s and applied both to the node and to r.Ng(node). Nodes
 * that share a border edge are grouped, and each such edge that has bounds yields two
 * DistanceConstraint objects.
 */
namespace T
{
	/// <summary>
	/// Turns group insets and border information into spacing constraints before the core layout runs.
	/// </summary>
	internal sealed partial class InsetsConstraintStage : Zx
	{
		public override void Ly()
		{
			Yl insetsProvider = this.T.mg((object)ClusterNodeSplitter.InsetsKey);
			if (insetsProvider != null)
			{
				for (fp nodeCursor = this.T.xx(); nodeCursor.X; nodeCursor.v())
				{
					YZ node = nodeCursor.k;
					if (r.Y(node))
					{
						continue;
					}
					fJ insets = fR.B(insetsProvider.S(node));
					Direction direction = r.G(node);
					if (insets == null)
					{
						continue;
					}
					double firstInset = 0d;
					double secondInset = 0d;
					// Only one branch can match: Up and Right fill firstInset, Down and Left fill
					// secondInset, and Undefined leaves both at 0.
					if (direction.SameAs(Direction.Up))
					{
						firstInset = insets.n;
					}
					if (direction.SameAs(Direction.Right))
					{
						firstInset = insets.Q;
					}
					if (direction.SameAs(Direction.Down))
					{
						secondInset = insets.Y;
					}
					if (direction.SameAs(Direction.Left))
					{
						secondInset = insets.J;
					}
					secondInset = hJ.wf.h(secondInset / s, 128, 174);
					firstInset = hJ.wf.h(firstInset / s, 1023, 977);
					r.E(node, fR.G(secondInset));
					r.E(r.Ng(node), fR.G(secondInset));
					r.F(node, fR.G(firstInset));
					r.F(r.Ng(node), fR.G(firstInset));
				}
			}

			Yl boundsProvider = this.T.mg(xv.k);
			Yl borderEdges = this.T.mg((object)ClusterNodeSplitter.BorderInfoKey);
			if (boundsProvider != null && borderEdges != null)
			{
				// borderEdgeList holds each border edge once, in the order its first node appears,
				// so constraints are added in that order.
				fG borderEdgeList = new fG();
				fA nodesByEdge = this.T.xV();
				for (fp nodeCursor = this.T.xx(); nodeCursor.X; nodeCursor.v())
				{
					YZ node = nodeCursor.k;
					fU borderEdge = (fU)borderEdges.S(node);
					if (r.Y(node) || borderEdge == null)
					{
						continue;
					}
					fB nodes = (fB)nodesByEdge.S(borderEdge);
					if (nodes == null)
					{
						nodes = new fB(node);
						nodesByEdge.U(borderEdge, nodes);
						borderEdgeList.Add(borderEdge);
					}
					else
					{
						nodes.Add(node);
					}
				}
				for (fN edgeCursor = borderEdgeList.k(); edgeCursor.X; edgeCursor.v())
				{
					fU edge = edgeCursor.T;
					fB nodes = (fB)nodesByEdge.S(edge);
					YD bounds = (YD)boundsProvider.S(edge);
					if (bounds == null)
					{
						continue;
					}
					int firstDistance = fR.G(hJ.wf.h(bounds.a / s, 960, 1006));
					int secondDistance = fR.G(hJ.wf.h(bounds.r / s, 793, 823));
					BorderNodes border = Q(nodes);
					// Both constraints link border.First to border.Third with weight 1. One points
					// Right and uses the distance from bounds.a; the other points Down and uses
					// the distance from bounds.r.
					r.a(new DistanceConstraint(border.First, border.Third, firstDistance, 1, Direction.Right));
					r.a(new DistanceConstraint(border.First, border.Third, secondDistance, 1, Direction.Down));
				}
				((zaldaNia.jalsaTro.Algorithms.Graph)this.T).WX(nodesByEdge);
			}
			// base.Ly runs last, after all constraints above have been added, and it also runs
			// when neither map is present.
			base.Ly();
		}

		internal sealed class BorderNodes
		{
			internal fU First;
			internal fU Second;
			internal fU Third;
			internal fU Fourth;
		}
	}
}
