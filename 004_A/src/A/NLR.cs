using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary> Abstract base class for calculation of coordinates of the nodes.</summary>
	/// <seealso cref="HLR">
	/// </seealso>
	public abstract class NLR : HLR
	{
		/// <summary> Gets or sets the distance that is kept between two successive layers.
		/// </summary>
		virtual public double PI
		{
			get
			{
				return nodeDistance;
			}
			
			set
			{
				this.nodeDistance = value;
			}
			
		}
		virtual public double SK
		{
			get
			{
				return minLayerDistance;
			}
			
			set
			{
				this.minLayerDistance = value;
			}
			
		}
		virtual public KRR LK
		{
			set
			{
				this.seq = value;
			}
		}
		/// <summary> Sets the data provider key that yields additional distances for the
		/// outgoing edges of a layer.
		/// </summary>
		virtual public System.Object MK
		{
			set
			{
				this.owner = value;
			}
		}
		virtual public double UK
		{
			get
			{
				return subtreeDistance;
			}
			
			set
			{
				this.subtreeDistance = value;
			}
			
		}
		virtual public double WK
		{
			get
			{
				return nodeToNodeDistance;
			}
			
			set
			{
				this.nodeToNodeDistance = value;
			}
			
		}
		protected internal double minLayerDistance = 20.0;
		protected internal double nodeDistance = 60.0;
		protected internal object owner = null;
		protected internal double subtreeDistance = 5.0;
		protected internal double nodeToNodeDistance;
		protected internal JCR graphLayout;
		protected internal KRR seq;
		protected internal KRR nodeIndex;
		
		/// <summary> Calculates the coordinates of the nodes of the given layers.</summary>
		/// <param name="nodes">the nodes of each layer.
		/// </param>
		/// <param name="layerIDDPKey">the data provider passed by the caller.
		/// </param>
		protected abstract void calculateCoordinates(TAR[] nodes, BXR layerIDDPKey);
		
		/// <summary> Calculate the coordinates for each node.</summary>
		/// <param name="layout">layout to store the result.
		/// </param>
		/// <param name="nodes">nodes sorted by thier levels.
		/// </param>
		/// <param name="layerIDDPKey">the data provider passed on to the coordinate calculation.
		/// </param>
		public virtual void AK(JCR layout, TAR[] nodes, BXR layerIDDPKey)
		{
			// The layout must be stored before the cache is built, because the cache and the
			// border helpers read it.
			graphLayout = layout;
			buildVirtualNodeOrderCache(nodes);
			calculateCoordinates(nodes, layerIDDPKey);
			// The cached values live only for one call; afterwards getNodeLevelIndex must not be
			// used.
			disposeVirtualNodeOrderCache();
		}
		/// <summary> Places the layers one below the other.</summary>
		/// <param name="layout">layout to store the result.
		/// </param>
		/// <param name="nodes">nodes sorted by thier levels.
		/// </param>
		public virtual void IK(JCR layout, TAR[] nodes)
		{
			IRR[] cursors = new IRR[nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
			{
				cursors[i] = nodes[i].EA();
			}
			IK(layout, cursors);
		}
		/// <summary> Places the layers one below the other and centers each node vertically
		/// within its layer.
		/// </summary>
		/// <param name="layout">layout to store the result.
		/// </param>
		/// <param name="nodes">cursors over the nodes of each level.
		/// </param>
		public virtual void IK(JCR layout, IRR[] nodes)
		{
			// Each entry holds the tallest node height of its level; it starts at zero, so an
			// empty level adds no height, only the spacing.
			double[] levelDistance = new double[nodes.Length];
			double currentPosition = 0;
			for (int currentLevel = 0; currentLevel < nodes.Length; currentLevel++)
			{
				IRR node = nodes[currentLevel];
				for (node.XR(); node.Q; node.P())
				{
					levelDistance[currentLevel] = System.Math.Max(levelDistance[currentLevel], layout.AS(node.IR));
				}
				// Update the next level position, if additional distances are given for the edges
				double maxLevelDistance = PI;
				if (owner != null)
				{
					BXR edgeDistance = layout.IR(owner);
					if (edgeDistance != null)
					{
						for (node.XR(); node.Q; node.P())
						{
							for (PXR edgeCursor = node.IR.QR(); edgeCursor.Q; edgeCursor.P())
							{
								maxLevelDistance = System.Math.Max(maxLevelDistance, edgeDistance.G(edgeCursor.UR));
							}
						}
					}
				}

				// Now arrange the nodes
				for (node.XR(); node.Q; node.P())
				{
					// Centers the node in its level, e.g. a level height of 40 and a node height
					// of 20 give an offset of 10.
					double offset = (levelDistance[currentLevel] - layout.AS(node.IR)) / 2;
					layout.MS(node.IR, new IP(layout.HL(node.IR), currentPosition + offset));
				}
				// The next level starts below this level's full height plus the largest spacing,
				// e.g. 0 + 40 + 60 = 100.
				currentPosition += levelDistance[currentLevel] + maxLevelDistance;
				// Resets the cursor so the caller can walk it again from the start.
				node.XR();
			}
		}
		/// <summary> Computes the cached value of each node and adds the borders of successive
		/// nodes of a layer.
		/// </summary>
		/// <param name="nodes">the nodes of each layer.
		/// </param>
		protected virtual void buildVirtualNodeOrderCache(TAR[] nodes)
		{
			BXR rightBorder = graphLayout.IR(QUR.L);
			BXR leftBorder = graphLayout.IR(QUR.R);
			BXR layerIDDPKey = graphLayout.IR(QUR.W);
			
			// One slot per node, filled either from the data provider or by the orderer below.
			nodeIndex = UZL.R(new double[graphLayout.XA]);
			if (layerIDDPKey != null)
			{
				// A provider for the key QUR.W replaces the computed values, and the orderer is
				// then skipped.
				for (IRR v = graphLayout.CA(); v.Q; v.P())
				{
					nodeIndex.Q(v.IR, layerIDDPKey.G(v.IR));
				}
			}
			else
			{
				EJA virtualNodeOrderer = new EJA();
				virtualNodeOrderer.R(UK);
				virtualNodeOrderer.L(SK);
				virtualNodeOrderer.R(graphLayout, nodes, (BXR) seq, nodeIndex);
			}
			for (int i = 0; i < nodes.Length; i++)
			{
				IRR cursor = nodes[i].EA();
				// An empty layer has no previous node and is skipped.
				if (!cursor.Q)
				{
					continue;
				}
				VAR previous = cursor.IR;
				// Each node except the last in its layer gets its own right border plus the next
				// node's left border added, e.g. 100 + 5 + 3 = 108; the last node keeps its value
				// unchanged.
				for (cursor.P(); cursor.Q; cursor.P())
				{
					VAR current = cursor.IR;
					double value = nodeIndex.G(previous);
					if (rightBorder != null)
					{
						value += rightBorder.G(previous);
					}
					if (leftBorder != null)
					{
						value += leftBorder.G(current);
					}
					nodeIndex.Q(previous, value);
					previous = current;
				}
			}
		}

		/// <summary>
		/// Left edge including the left border; the next methods give the right, top and bottom
		/// edges and the full width and height in the same way.
		/// </summary>
		public virtual double VK(VAR node)
		{
			return graphLayout.HL(node) - FK(node);
		}
		public virtual double JK(VAR node)
		{
			return graphLayout.HL(node) + graphLayout.RS(node) + DK(node);
		}
		public virtual double TK(VAR node)
		{
			return graphLayout.NL(node) - ZK(node);
		}
		public virtual double KK(VAR node)
		{
			return graphLayout.NL(node) + graphLayout.AS(node) + QK(node);
		}
		public virtual double CK(VAR node)
		{
			return graphLayout.RS(node) + FK(node) + DK(node);
		}
		public virtual double GK(VAR node)
		{
			return graphLayout.AS(node) + ZK(node) + QK(node);
		}
		public virtual double FK(VAR node)
		{
			// Nodes for which seq yields a value get no border; the same rule holds in DK, ZK and
			// QK.
			if (seq.O(node) != null)
			{
				return 0;
			}
			BXR border = graphLayout.IR(QUR.R);
			if (border == null)
			{
				return 0;
			}
			return border.G(node);
		}
		public virtual double DK(VAR node)
		{
			if (seq.O(node) != null)
			{
				return 0;
			}
			BXR border = graphLayout.IR(QUR.L);
			if (border == null)
			{
				return 0;
			}
			return border.G(node);
		}
		public virtual double ZK(VAR node)
		{
			if (seq.O(node) != null)
			{
				return 0;
			}
			BXR border = graphLayout.IR(QUR.S);
			if (border == null)
			{
				return 0;
			}
			return border.G(node);
		}
		public virtual double QK(VAR node)
		{
			if (seq.O(node) != null)
			{
				return 0;
			}
			BXR border = graphLayout.IR(QUR.U);
			if (border == null)
			{
				return 0;
			}
			return border.G(node);
		}
		/// <summary>
		/// Half the width plus the left border, the distance from the center to the outer left
		/// edge.
		/// </summary>
		public virtual double YK(VAR node)
		{
			return graphLayout.RS(node) / 2 + FK(node);
		}
		public virtual double PK(VAR node)
		{
			return graphLayout.RS(node) / 2 + DK(node);
		}
		public virtual double BK(VAR node)
		{
			return graphLayout.AS(node) / 2 + ZK(node);
		}
		public virtual double EK(VAR node)
		{
			return graphLayout.AS(node) / 2 + QK(node);
		}
		protected virtual void disposeVirtualNodeOrderCache()
		{
			nodeIndex = null;
		}
		
		/// <summary> Returns the value cached for a particular node by function
		/// buildVirtualNodeOrderCache.
		/// </summary>
		/// <param name="node">the node whose value we are interested in
		/// </param>
		/// <returns> the cached value of <code>node</code>
		/// </returns>
		protected virtual double getNodeLevelIndex(VAR node)
		{
			return nodeIndex.G(node);
		}
		protected NLR()
		{
		}
	}
}
