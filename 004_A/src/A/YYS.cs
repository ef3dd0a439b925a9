/*
 * Splits each inner cluster node into a ring of border nodes and builds the resulting graph
 * modification. The constructor registers maps for insets, halos and node layouts on the graph. SE
 * splits the clusters, adds edge handlers that keep those maps current when the modifier splits or
 * merges edges, and picks a start edge. NE needs SE to have run first; it removes the maps and
 * handlers, finishes the modifier and hands the result to QYS.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
	
	internal class YYS : MYS
	{
		private GUS g;
		
		private Graph bg;
		
		private GYS scct;
		
		private UBE border;
		
		private AGS modifier;
		
		private OBE insideDP;
		
		private OBE haloDP;
		
		/// <summary> key for insets data.</summary>
		public static readonly System.String bar = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		
		/// <summary> key for halo data.</summary>
		public static readonly System.String P = "y.layout.orthogonal.cluster.NodeSplitter.HALO_KEY";
		
		/// <summary> key for save border information</summary>
		public static readonly System.String L = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

		XBE SplittingInfo;
		
		XBE HaloPaddings;
		
		XBE nodeLayouts;
		
		EUS SplittingHandler2;
		
		EUS HaloPaddingHandler2;
		
		EUS NodeLayoutHandler2;
		
		/// <summary> Constructor</summary>
		public YYS(GUS S, UBE P)
		{
			g = S;
			border = P;
			bg = S.T();
			// The insets and halo maps are created only when the matching data provider exists, so
			// both stay null otherwise and every later use checks for that.
			insideDP = bg.RE(GIC.T);
			if (insideDP != null)
			{
				SplittingInfo = bg.BC();
				bg.LC(bar, SplittingInfo);
			}
			haloDP = bg.RE(CJE.S);
			if (haloDP != null)
			{
				HaloPaddings = TJC.R();
				bg.LC(YYS.P, HaloPaddings);
			}
			// The node-layout map is always created; it records, for each ring edge, the cluster
			// it came from.
			nodeLayouts = bg.BC();
			bg.LC(L, nodeLayouts);
			scct = S.R();
		}
		
		/// <summary> Not used by this implementation.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  BE(AGS value)
		{
		}
		
		/// <summary> Not used by this implementation.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  EE(int value)
		{
		}
		
		/// <summary> Calculates the split of the cluster nodes and the resulting modification.</summary>
		public virtual void  SE()
		{
			FUS.S(g, border);
			g.P();
			
			LOS.S(new ClusterSplitVisitor(this), scct);
			
			g.L();
			
			modifier = new AGS(g.T());
			
			// Each edge is paired in the modifier with its g.Q partner, and is also passed to H
			// when g.I holds for it.
			for (YBE bit = g.T().ZS(); bit.O; bit.G())
			{
				ABE n = bit.PE;
				ABE wanter = g.Q(n);
				modifier.L(n, wanter);
				
				if (!g.I(n))
				{
					continue;
				}
				modifier.H(n);
			}
			for (REE nit = bg.IS(); nit.O; nit.G())
			{
				KSE node = nit.RE;
				if (g.RE(node) || g.V(node))
				{
					modifier.V(node);
				}
			}
			modifier.H();
			if (SplittingInfo != null)
			{
				SplittingHandler2 = new JYS(SplittingInfo);
				modifier.P(SplittingHandler2);
			}
			if (HaloPaddings != null)
			{
				HaloPaddingHandler2 = new JYS(HaloPaddings);
				modifier.P(HaloPaddingHandler2);
			}
			NodeLayoutHandler2 = new HYS(nodeLayouts);
			modifier.P(NodeLayoutHandler2);
			
			// The modification starts from the first border edge of the cluster node tied to the
			// first child of the tree root.
			BOS cct_root = (BOS) scct.F().R().SE;
			ABE main_subgraph_node1 = g.K(cct_root.S()).DS().PE;
			
			modifier.T(modifier.G(main_subgraph_node1));
		}
		
		/// <summary> Returns the calculated modification.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual AGS CE()
		{
			return modifier;
		}
		
		/// <summary> Applies the current node modification.
		/// Only clusters modified by this will change their insets.
		/// </summary>
		public virtual void  NE()
		{
			if (SplittingInfo != null)
			{
				bg.TC(bar);
				bg.SC(SplittingInfo);
			}
			if (SplittingHandler2 != null)
			{
				modifier.S(SplittingHandler2);
			}
			if (HaloPaddings != null)
			{
				bg.TC(P);
				HaloPaddings = null;
			}
			if (HaloPaddingHandler2 != null)
			{
				modifier.S(HaloPaddingHandler2);
			}
			if (NodeLayoutHandler2 != null)
			{
				modifier.S(NodeLayoutHandler2);
			}
			bg.TC(L);
			bg.SC(nodeLayouts);
			modifier.V();
			modifier.LE();
			// QYS runs last, after the modifier is finished, to size the clusters and rebuild the
			// edge points along the new borders.
			QYS.S(this.g, this.border);
		}
		
		private void  S()
		{
			LOS.S(new BorderPrintVisitor(this), scct);
		}
		
		/// <summary> Replaces each inner cluster node by a ring of border nodes.</summary>
		private class ClusterSplitVisitor : FHS
		{
			private readonly YYS owner;
			
			internal ClusterSplitVisitor(YYS owner)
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
				UBE adjacentEdges = owner.g.M(cluster);
				// A cluster without adjacent edges is left unsplit.
				if (adjacentEdges.Count == 0)
				{
					return;
				}
				VSE borderNodes = new VSE();
				YBE eit = adjacentEdges.DS();
				for (eit.EE(); eit.O; eit.W())
				{
					ABE edge = eit.PE;
					ABE linked = owner.g.Q(edge);
					ABE other = owner.g.K(edge);
					ABE otherLinked;
					// The pair is oriented so that other is the edge not ending at the cluster and
					// otherLinked is its partner; if g.K returns the edge that ends at the
					// cluster, the two are swapped.
					if (other.G != cluster)
					{
						otherLinked = owner.g.Q(other);
					}
					else
					{
						otherLinked = other;
						other = owner.g.Q(other);
					}
					// A new border node replaces the cluster as the endpoint of all four edges:
					// edge and other now start there, and linked and otherLinked end there.
					KSE borderNode = owner.bg.IE();
					owner.g.L(borderNode);
					owner.bg.HE(edge, borderNode, edge.G);
					owner.bg.HE(other, borderNode, other.G);
					owner.bg.HE(linked, linked.O, borderNode);
					owner.bg.HE(otherLinked, otherLinked.O, borderNode);
					UBE borderEdges = owner.g.K(borderNode);
					borderEdges.I(edge);
					borderEdges.I(other);
					borderNodes.I(borderNode);
				}
				
				MY insets = null;
				if (owner.insideDP != null)
				{
					insets = MAC.S(owner.insideDP.Q(cluster));
				}
				CJE halo = null;
				if (owner.haloDP != null)
				{
					halo = (CJE) owner.haloDP.Q(cluster);
				}
				
				UBE ringEdges = new UBE();
				// last starts at WS, so the first edge links that node to the first node in OS
				// order; with nodes a, b, c and c from WS, the edges run c-a, a-b and b-c, closing
				// the ring.
				KSE last = borderNodes.WS();
				for (REE nit = borderNodes.OS(); nit.O; nit.G())
				{
					KSE next = nit.RE;
					ABE ringEdge = owner.bg.ZE(last, next);
					if (owner.insideDP != null)
					{
						owner.SplittingInfo.H(ringEdge, insets);
					}
					if (owner.haloDP != null)
					{
						owner.HaloPaddings.H(ringEdge, halo);
					}
					owner.g.PE(ringEdge);
					owner.nodeLayouts.H(ringEdge, cluster);
					// Each ring edge gets a reverse twin from g.W; both are tagged with the
					// cluster, and the twin is also added to g.F().
					ABE reverseEdge = owner.g.W(ringEdge);
					owner.g.PE(reverseEdge);
					owner.nodeLayouts.H(reverseEdge, cluster);
					owner.g.F().H(reverseEdge);
					ringEdges.I(ringEdge);
					UBE lastEdges = owner.g.K(last);
					owner.g.R(last, lastEdges.HS(), ringEdge);
					UBE nextEdges = owner.g.K(next);
					owner.g.R(next, nextEdges.JS(), reverseEdge);
					last = next;
				}
				// The ring is stored as the cluster's border, which QYS later reads through T, and
				// the cluster node, whose edges now end at border nodes, goes to bg.YE.
				owner.g.L(cluster, ringEdges);
				owner.bg.YE(cluster);
			}
		}
		
		internal class JYS : EUS
		{
			internal XBE S;
			
			internal JYS(XBE map)
			{
				this.S = map;
			}
			
			/// <summary>
			/// Copies the value stored for a split edge onto every part; EE reads parts[0], so a
			/// merge needs at least one part.
			/// </summary>
			public virtual void BE(ABE edge, ABE[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					this.S.H(parts[i], this.S.Q(edge));
				}
			}
			
			public virtual void EE(ABE[] parts, ABE edge)
			{
				// A merged edge takes the value stored for the first piece.
				this.S.H(edge, this.S.Q(parts[0]));
			}
			
			public virtual void SE(ABE edge, ZSC[] first, ZSC[] second)
			{
			}
			
			public virtual void CE(ABE edge, ZSC[] first, ZSC[] second)
			{
			}
		}
		
		internal class HYS : EUS
		{
			internal XBE S;
			
			internal HYS(XBE map)
			{
				this.S = map;
			}
			
			/// <summary>
			/// Does the same for nodeLayouts, so each piece or merged edge keeps the cluster of the
			/// edge it came from.
			/// </summary>
			public virtual void BE(ABE edge, ABE[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					this.S.H(parts[i], this.S.Q(edge));
				}
			}
			
			public virtual void EE(ABE[] parts, ABE edge)
			{
				this.S.H(edge, this.S.Q(parts[0]));
			}
			
			public virtual void SE(ABE edge, ZSC[] first, ZSC[] second)
			{
			}
			
			public virtual void CE(ABE edge, ZSC[] first, ZSC[] second)
			{
			}
		}
		
		/// <summary> Writes the border of each inner cluster node to the console.</summary>
		private class BorderPrintVisitor : FHS
		{
			private readonly YYS owner;
			
			internal BorderPrintVisitor(YYS owner)
			{
				this.owner = owner;
			}
			
			/// <summary>
			/// Skips the same root and F() nodes as the split visitor and prints each cluster with
			/// the border stored by g.L.
			/// </summary>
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
				KSE n = cctNode.S();
				System.Console.Out.WriteLine("Node: " + n);
				System.Console.Out.WriteLine("Border: " + owner.g.T(n));
			}
		}
	}
}
