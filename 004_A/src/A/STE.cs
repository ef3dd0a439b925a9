/*
 * Places each node horizontally by building a compaction graph and letting OSE.S solve for
 * positions. Each original node gets a compaction node, shared along a chain when mergeChainNodes
 * is on. Neighbours in a layer are joined by zero-weight tree edges with scaled minimum gaps. Each
 * weighted original edge becomes an extra node tied to both endpoints. Solved positions are
 * divided by Scale and written back, and then the temporary connector edges are removed.
 */
using System;
namespace A
{
	public class STE : XCE
	{
		private const int Scale = 2520;
		private bool mergeChainNodes;
		/// <summary>
		/// Passed to OSE.S as its limit, and exposed through GA.
		/// </summary>
		private long maximalDuration = long.MaxValue;
		/// <summary>
		/// Given to unmarked edges whose two endpoints both pass GVE, far above the default of 40.
		/// </summary>
		private int straightEdgeWeight = 32000;
		private int defaultEdgeWeight = 40;
		
		public STE() : base()
		{
		}
		
		public virtual int DH
		{
			
			get
			{
				return straightEdgeWeight;
			}
			
			set
			{
				this.straightEdgeWeight = value;
			}
			
		}
		public virtual long GA
		{
			
			get
			{
				return maximalDuration;
			}
			
			set
			{
				this.maximalDuration = value;
			}
			
		}
		
		protected override void LI(VSE[] layers, OBE layoutData)
		{
			AI(JE, layers);
			
			int[] positionInLayer = new int[JE.XE];
			for (int i = 0; i < layers.Length; i++)
			{
				REE r = layers[i].OS(); int c = 0;
				while (r.O)
				{
					KSE n = r.RE; positionInLayer[n.U] = c++; r.G();
				}
			}
			
			UBE dummyEdges = new UBE();
			ABE[] connectors = new ABE[layers.Length - 1];
			for (int i = 0; i < layers.Length - 1; i++)
			{
				REE r = layers[i].OS();
				while (r.O)
				{
					if (r.RE.VE > 0)
					{
						// The loop keeps going, so the last node in the layer with outgoing edges
						// supplies the connector.
						connectors[i] = r.RE.AE;
					}
					r.G();
				}
				if (connectors[i] == null)
				{
					// A layer with no outgoing edges gets a temporary edge to the next layer, so
					// every layer pair has a connector. These edges are deleted at the end.
					dummyEdges.M(connectors[i] = JE.ZE(layers[i].GS(), layers[i + 1].GS()));
				}
			}
			
			XBE markedEdges = TJC.P(new bool[JE.ES]);
			ULE.OVE(layers, markedEdges, PS, positionInLayer);
			zaldaNia.jalsaTro.Algorithms.Graph compactionGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			XBE edgeWeights = compactionGraph.BC();
			XBE minLengths = compactionGraph.BC();
			XBE treeEdges = compactionGraph.BC();
			IEE positions = compactionGraph.XS();
			KSE[] edgeNodes = new KSE[JE.ES];
			KSE[] compactionNodes = new KSE[JE.XE];
			
			for (int i = 0; i < layers.Length; i++)
			{
				KSE previous = null;
				KSE previousNode = null;
				int offset = 0;
				REE r = layers[i].OS();
				while (r.O)
				{
					KSE n = r.RE; int m = n.U;
					// Reuses the compaction node of the predecessor, which is already set because
					// layers are processed in order.
					if (mergeChainNodes && GVE(JE, n) && GVE(JE, n.IE.O) && GVE(JE, n.AE.G) && !markedEdges.M(n.IE))
					{
						compactionNodes[m] = compactionNodes[n.IE.O.U];
					}
					else
					{
						compactionNodes[m] = compactionGraph.IE();
					}
					if (previous != null)
					{
						ABE e = compactionGraph.ZE(previous, compactionNodes[m]);
						treeEdges.U(e, true);
						edgeWeights.G(e, 0);
						// Gap to the previous node, scaled by 2520. For example, SZ=10 and SN
						// values 20 and 30 give 10+25=35, so 88200 goes into MAC.S.
						int distance = MAC.S(Scale * (SZ(previousNode) + (JE.SN(previousNode) + JE.SN(n)) * 0.5));
						minLengths.G(e, distance);
						offset += distance;
					}
					positions.G(compactionNodes[m], offset);
					previous = compactionNodes[m];
					previousNode = n;
					r.G();
				}
			}
			
			if (!mergeChainNodes)
			{
				for (int i = 0; i < layers.Length - 1; i++)
				{
					ABE connector = connectors[i];
					double sourceX = JE.DN(connector).T;
					double targetX = JE.JN(connector).T;
					// Moves the whole next layer so that the connector's endpoints keep their port
					// offset. A source at 100, a target at 40 and equal port X give a shift of 60.
					// Layers are shifted in order, so shifts add up.
					int shift = positions.J(compactionNodes[connector.O.U]) - positions.J(compactionNodes[connector.G.U]) + MAC.S(Scale * (sourceX - targetX));
					REE r = layers[i + 1].OS();
					while (r.O)
					{
						Shift(compactionNodes[r.RE.U], positions, shift); r.G();
					}
				}
			}
			
			int[] weights = new int[JE.ES];
			REE nodes = JE.IS();
			while (nodes.O)
			{
				KSE n = nodes.RE;
				// Out-edges are indexed from -VE/2, so with odd VE the middle edge gets index 0
				// and 160 extra weight. VE=3 gives -1, 0, 1.
				bool odd = (n.VE & 1) == 1;
				int index = -n.VE / 2;
				for (ABE e = n.AE; e != null; e = e.SE, index++)
				{
					// An edge whose ends share a compaction node keeps weight 0 and gets no edge
					// node.
					if (compactionNodes[e.O.U] != compactionNodes[e.G.U])
					{
						int weight = defaultEdgeWeight;
						if (!markedEdges.M(e) && GVE(JE, e.O) && GVE(JE, e.G))
						{
							weight = straightEdgeWeight;
						}
						if (odd && index == 0)
						{
							weight += defaultEdgeWeight * 4;
						}
						weights[e.U] = weight;
					}
				}
				nodes.G();
			}
			
			nodes = JE.IS();
			while (nodes.O)
			{
				KSE n = nodes.RE;
				if ((n.FE & 1) == 1)
				{
					int index = -n.FE / 2;
					for (ABE e = n.IE; e != null; e = e.CE, index++)
					{
						if (compactionNodes[e.O.U] != compactionNodes[e.G.U] && index == 0)
						{
							weights[e.U] += defaultEdgeWeight * 4;
						}
					}
				}
				nodes.G();
			}
			
			YBE edges = JE.ZS();
			while (edges.O)
			{
				ABE g = edges.PE; int m = g.U;
				// The penalty grows with the source's out-degree plus the target's in-degree,
				// capped at a factor of 0.2. Out 3 and in 2 give 0.7, so 40 becomes 28.
				weights[m] = (int) (weights[m] * (1.0 - 0.1 * System.Math.Min(8, g.O.VE + g.G.FE - 2)));
				if (markedEdges.M(g))
				{
					weights[m] = (int) (weights[m] * 0.5);
				}
				edges.G();
			}
			
			nodes = JE.IS();
			while (nodes.O)
			{
				for (ABE e = nodes.RE.AE; e != null; e = e.SE)
				{
					int m = e.U; int weight = weights[m];
					if (weight > 0)
					{
						KSE source = compactionNodes[e.O.U];
						KSE target = compactionNodes[e.G.U];
						// The edge node sits left of both ends. The side with the larger port X
						// gets a minimum length d, and the other gets 0.
						KSE edgeNode = compactionGraph.IE();
						edgeNodes[m] = edgeNode;
						ABE toSource = compactionGraph.ZE(edgeNode, source);
						ABE toTarget = compactionGraph.ZE(edgeNode, target);
						edgeWeights.G(toSource, weight);
						edgeWeights.G(toTarget, weight);
						double sourceX = Scale * JE.DN(e).T;
						double targetX = Scale * JE.JN(e).T;
						if (sourceX > targetX)
						{
							int d = MAC.S(MAC.I(sourceX - targetX));
							minLengths.G(toSource, 0);
							minLengths.G(toTarget, d);
							positions.G(edgeNode, System.Math.Min(positions.J(source), positions.J(target) - d));
						}
						else
						{
							int d = MAC.S(MAC.I(targetX - sourceX));
							minLengths.G(toSource, d);
							minLengths.G(toTarget, 0);
							positions.G(edgeNode, System.Math.Min(positions.J(source) - d, positions.J(target)));
						}
						// The edge that is tight at the start position is made the tree edge.
						if (positions.J(source) - positions.J(edgeNode) != minLengths.J(toSource))
						{
							treeEdges.U(toTarget, true);
						}
						else
						{
							treeEdges.U(toSource, true);
						}
					}
				}
				nodes.G();
			}
			
			if (!mergeChainNodes)
			{
				for (int i = 0; i < layers.Length - 1; i++)
				{
					// Both edges of each connector's edge node are forced into the starting tree.
					YBE c = edgeNodes[connectors[i].U].JE();
					while (c.O)
					{
						treeEdges.U(c.PE, true); c.G();
					}
				}
				OSE.S(compactionGraph, positions, edgeWeights, minLengths, treeEdges, (KSE) null, true, this.maximalDuration);
			}
			else
			{
				OSE.S(compactionGraph, positions, edgeWeights, minLengths, this.maximalDuration);
			}
			
			nodes = JE.IS();
			while (nodes.O)
			{
				KSE n = nodes.RE;
				// Divides by Scale to undo the scaling of every gap and offset.
				JE.LN(n, positions.J(compactionNodes[n.U]) / (double) Scale, JE.OC(n));
				nodes.G();
			}
			
			YBE dummies = dummyEdges.DS();
			while (dummies.O)
			{
				JE.ME(dummies.PE); dummies.G();
			}
		}
		
		protected virtual int JH(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE positions, XBE weights, XBE minLengths)
		{
			int a = 0;
			YBE z = graph.ZS();
			while (z.O)
			{
				// Weighted slack. Target 300, source 100, minimum 150 and weight 40 give
				// 50*40=2000.
				ABE q = z.PE; a += (positions.J(q.G) - positions.J(q.O) - minLengths.J(q)) * weights.J(q); z.G();
			}
			
			return a;
		}
		
		
		private static void Shift(KSE node, IEE positions, int delta)
		{
			positions.G(node, positions.J(node) + delta);
		}

		protected static bool GVE(FZE graph, KSE node)
		{
			// True only for a node with SN at most 1.0 and exactly one edge in and one edge out.
			if (graph.SN(node) > 1.0)
			{
				return false;
			}
			else if (node.FE != 1)
			{
				return false;
			}
			else if (node.VE != 1)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
